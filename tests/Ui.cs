/*
 * Builds a hex editor dialog by writing its fields straight into object memory, then drives it
 * with Win32 messages so tests can run the UI's handlers. Dialog places the editor at byte 336
 * inside the dialog and fills it; Hex, Data, Key, Click and Check then reach it through F and the
 * handle Hwnd reads at byte 32.
 */
using System;

namespace AlmeTra.Tests
{
    /// <summary>
    /// The host's part for the UI's handlers, as the example does it: a hex editor dialog with
    /// 64 bytes (values 0 to 63), 16 a row and 2 rows in view, 8 x 16 pixel characters, the hex
    /// column from pixel 48 and the text column from 432.
    /// </summary>
    static unsafe class Ui
    {
        /// <summary>
        /// Offsets count bytes, and the result is a ref, so the same call either reads a field or
        /// assigns it.
        /// </summary>
        public static ref int F(void* obj, int offset)
        {
            return ref *(int*)((byte*)obj + offset);
        }

        public static int Hwnd(void* obj)
        {
            return F(obj, 32);
        }

        public static CHexEditDlg* Dialog()
        {
            CHexEditDlg* dlg = Module1.AfxNew<CHexEditDlg>(CHexEditDlg.Vtbl);
            // The editor lives inside the dialog's own memory rather than in a separate
            // allocation, and it gets CHexEdit's vtable before CHexEdit_Create runs on it.
            CHexEdit* hex = (CHexEdit*)((byte*)dlg + 336);
            *(CWndVtbl**)hex = CHexEdit.Vtbl;
            Module1.CWnd_Create((CWnd*)dlg, null, null, 0u, null, null, 0u, null);
            Module1.CHexEdit_Create(hex, null, null, 0u, null, (CWnd*)dlg, 1019u, null);
            int hData = Module1.LocalAlloc(0u, 64u);
            byte* data = (byte*)Module1.LocalLock(hData);
            // Each byte equals its index, so any byte a handler moves or changes is easy to spot
            // in Data.
            for (int i = 0; i < 64; i++)
                data[i] = (byte)i;
            // The handle is kept rather than the locked pointer; Data locks it again to read.
            F(hex, 128) = hData;
            F(hex, 132) = 64;
            F(hex, 148) = F(hex, 152) = -1;
            F(hex, 156) = 16;
            F(hex, 160) = 2;
            F(hex, 164) = F(hex, 168) = F(hex, 172) = 1;
            F(hex, 196) = 16;
            F(hex, 200) = 8;
            F(hex, 208) = 48;
            F(hex, 212) = 432;
            Module1.CWnd_UpdateData((CWnd*)dlg, 0);
            return dlg;
        }

        public static CHexEdit* Hex()
        {
            return (CHexEdit*)((byte*)Dialog() + 336);
        }

        public static byte[] Data(CHexEdit* hex)
        {
            byte[] bytes = new byte[F(hex, 132)];
            byte* data = (byte*)Module1.LocalLock(F(hex, 128));
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = data[i];
            return bytes;
        }

        public static void Key(CHexEdit* hex, byte vk, params byte[] held)
        {
            foreach (byte k in held)
                Module1.keybd_event(k, 0, 0u, UIntPtr.Zero);
            // 256 is WM_KEYDOWN. Held keys are pressed first and released afterwards (flag 2 is
            // key up), so the handler sees them down while it runs.
            Module1.SendMessageW(Hwnd(hex), 256u, vk, 1);
            foreach (byte k in held)
                Module1.keybd_event(k, 0, 2u, UIntPtr.Zero);
        }

        public static void Click(int hDlg, int id, int check)
        {
            // 241 is BM_SETCHECK and 273 is WM_COMMAND carrying the control's id and handle, as a
            // real click would send; the 240 in Check is BM_GETCHECK.
            Module1.SendMessageW(Module1.GetDlgItem(hDlg, id), 241u, (uint)check, 0);
            Module1.SendMessageW(hDlg, 273u, (uint)id, Module1.GetDlgItem(hDlg, id));
        }

        public static int Check(int hwnd)
        {
            return Module1.SendMessageW(hwnd, 240u, 0u, 0);
        }
    }
}
