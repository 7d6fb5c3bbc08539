/*
 * Runs one fixed script of Windows messages and direct handler calls against a hex editor dialog,
 * a tab control, a main dialog and an about box, printing state after each action. Step reads the
 * editor's fields straight from raw byte offsets of the static hex pointer, so Main must set hex
 * before the first Step. Key and Click bundle the message sequences for one keystroke and one
 * button click. Each window's handle is read from offset 32 of its object.
 */
using System;

/// <summary>
/// Does the host's part for the UI's handlers, on the Win32/MFC stand-in: creates a hex editor
/// dialog, a tab control, the main dialog and an about box, sends what a user's actions send
/// through the message maps, and prints one line of state after each.
/// </summary>
internal static unsafe class Program
{
    /// <summary>
    /// Points into the dialog object at offset 336. The dialog is never freed here, so the pointer
    /// stays valid for the whole run.
    /// </summary>
    private static CHexEdit* hex;

    /// <summary>
    /// The offsets it reads match the ones Main initialises: 132 holds the length (64), 156 the
    /// bytes per row (16), and 148 and 152 the selection bounds (both -1 at the start).
    /// </summary>
    private static void Step(string action)
    {
        byte* h = (byte*)hex;
        Console.WriteLine("{0,-38} caret {1} mode {2}, selection {3}..{4}, top {5}, length {6}, {7} a row | {8}",
            action, *(int*)(h + 140), (CHexEdit.EDITMODE)(*(int*)(h + 144)), *(int*)(h + 148), *(int*)(h + 152),
            *(int*)(h + 136), *(int*)(h + 132), *(int*)(h + 156), Module1.AfxHostState());
    }

    /// <summary>
    /// keybd_event with flag 0 presses each held key and flag 2 releases it. Pressing them before
    /// the WM_KEYDOWN (256, repeat count 1) lets the handler see Shift or Ctrl as down while it
    /// runs.
    /// </summary>
    private static void Key(int hwnd, byte vk, params byte[] held)
    {
        foreach (byte k in held)
            Module1.keybd_event(k, 0, 0u, UIntPtr.Zero);
        Module1.SendMessageW(hwnd, 256u, vk, 1);
        foreach (byte k in held)
            Module1.keybd_event(k, 0, 2u, UIntPtr.Zero);
    }

    /// <summary>
    /// BM_SETCHECK (241) sets the state first, so the WM_COMMAND handler reads the new state. That
    /// WM_COMMAND (273) carries the id with notification 0 and the control's handle.
    /// </summary>
    private static void Click(int hDlg, int id, int check)
    {
        Module1.SendMessageW(Module1.GetDlgItem(hDlg, id), 241u, (uint)check, 0);
        Module1.SendMessageW(hDlg, 273u, (uint)id, Module1.GetDlgItem(hDlg, id));
    }

    private static int Main()
    {
        // The dialog, and its hex editor at 336 created through CHexEdit_Create with a font.
        CHexEditDlg* dlg = Module1.AfxNew<CHexEditDlg>(CHexEditDlg.Vtbl);
        hex = (CHexEdit*)((byte*)dlg + 336);
        *(CWndVtbl**)hex = CHexEdit.Vtbl;
        Module1.CWnd_Create((CWnd*)dlg, null, null, 0u, null, null, 0u, null);
        int hDlg = *(int*)((byte*)dlg + 32);
        Module1.CGdiObject_Attach((CGdiObject*)((byte*)hex + 188), (void*)Module1.GetStockObject(17));
        tagRECT rect = new tagRECT { right = 560, bottom = 32 };
        // 0x50000000 is WS_CHILD | WS_VISIBLE. The 560-pixel width matters later for the click at
        // x 600.
        Module1.CHexEdit_Create(hex, null, null, 0x50000000u, &rect, (CWnd*)dlg, 1019u, null);
        int hHex = *(int*)((byte*)hex + 32);

        // 64 bytes, 16 a row, 2 rows in view; 8 x 16 pixel characters, the hex column from 48
        // and the text column from 432, after an address column of 4 characters.
        byte* h = (byte*)hex;
        // Flag 0x40 zero-fills the block. The loop then makes each byte equal its index, 0 to 63.
        int hData = Module1.LocalAlloc(0x40u, 64u);
        byte* data = (byte*)Module1.LocalLock(hData);
        for (int i = 0; i < 64; i++)
            data[i] = (byte)i;
        *(int*)(h + 128) = hData;
        *(int*)(h + 132) = 64;
        *(int*)(h + 148) = *(int*)(h + 152) = -1;
        *(int*)(h + 156) = 16;
        *(int*)(h + 160) = 2;
        *(int*)(h + 164) = *(int*)(h + 168) = *(int*)(h + 172) = 1;
        *(int*)(h + 196) = 16;
        *(int*)(h + 200) = 8;
        *(int*)(h + 208) = 48;
        *(int*)(h + 212) = 432;
        *(int*)((byte*)dlg + 568) = *(int*)((byte*)dlg + 572) = *(int*)((byte*)dlg + 576) = 1;
        // With 0, UpdateData copies the dialog's members, such as the three 1s at 568 to 576, into
        // its controls.
        Module1.CWnd_UpdateData((CWnd*)dlg, 0);
        Console.WriteLine("hex editor {0} in dialog {1}, font {2}", hHex, hDlg, Module1.SendMessageW(hHex, 49u, 0u, 0));
        Step("data exchange into the controls");

        // WM_LBUTTONDOWN packs y in the high word and x in the low word. Here x is 172, 124 pixels
        // into the hex column that starts at 48, and y is 4, in the first row.
        Module1.SendMessageW(hHex, 513u, 0u, 4 << 16 | 172);
        Step("click on the hex cell of byte 5");
        Key(hHex, 39);
        Step("Right");
        Key(hHex, 39);
        Step("Right");
        // 39 is VK_RIGHT and 16 is VK_SHIFT.
        Key(hHex, 39, 16);
        Key(hHex, 39, 16);
        Step("Shift+Right twice");
        Key(hHex, 40);
        Step("Down");
        Key(hHex, 40, 16);
        Step("Shift+Down");
        Key(hHex, 38);
        Step("Up");
        // 35 is VK_END and 17 is VK_CONTROL. The later keys are Home 36, PageDown 34, PageUp 33,
        // Tab 9, Insert 45 and Delete 46.
        Key(hHex, 35, 17);
        Step("Ctrl+End");
        Key(hHex, 36, 17);
        Step("Ctrl+Home");
        Key(hHex, 35);
        Step("End");
        Key(hHex, 36);
        Step("Home");
        Key(hHex, 34);
        Step("Page Down");
        Key(hHex, 33);
        Step("Page Up");
        Key(hHex, 9);
        Step("Tab");
        Key(hHex, 45);
        Step("Insert");
        Key(hHex, 46);
        Step("Delete");
        // x 600 lies past the window's 560-pixel width.
        Module1.SendMessageW(hHex, 513u, 0u, 4 << 16 | 600);
        Step("click outside every column");
        // WM_VSCROLL (277) with SB_LINEDOWN (1).
        Module1.SendMessageW(hHex, 277u, 1u, 0);
        Step("scroll a line down");

        int hSlider = *(int*)((byte*)dlg + 240);
        // TBM_SETPOS moves the thumb to 8. The WM_HSCROLL that follows, with code 5
        // (TB_THUMBTRACK) and position 8 in its high word, is what reaches the dialog.
        Module1.SendMessageW(hSlider, 1029u, 1u, 8);
        Module1.SendMessageW(hDlg, 276u, 5u | 8u << 16, hSlider);
        Step("bytes-per-row slider to 8");
        Click(hDlg, 1020, 0);
        Step("check box 1020 cleared");
        Click(hDlg, 1024, 1);
        Step("check box 1024 set");
        // Clears radio 1028 without a notification, so only 1029 is checked when its click goes
        // out.
        Module1.SendMessageW(Module1.GetDlgItem(hDlg, 1028), 241u, 0u, 0);
        Click(hDlg, 1029, 1);
        Step("second radio button");
        Click(hDlg, 1036, 1);
        Step("check box 1036 set");
        // CBN_SELCHANGE (high word 1) is sent before any item is chosen, so comboChoice shows the
        // result for no selection.
        Module1.SendMessageW(hDlg, 273u, 1032u | 1u << 16, *(int*)((byte*)dlg + 624));
        Step("combo box 1032, nothing: " + dlg->comboChoice);
        // CB_SETCURSEL (334) selects index 2 before the same notification is sent again.
        Module1.SendMessageW(*(int*)((byte*)dlg + 624), 334u, 2u, 0);
        Module1.SendMessageW(hDlg, 273u, 1032u | 1u << 16, *(int*)((byte*)dlg + 624));
        Step("combo box 1032, item 2: " + dlg->comboChoice);

        // A tab control: a click selects the tab that has the focus, and so does its own
        // selection change notification.
        CMyTabCtrl* tab = Module1.AfxNew<CMyTabCtrl>(CMyTabCtrl.Vtbl);
        Module1.CWnd_Create((CWnd*)tab, null, null, 0u, null, null, 0u, null);
        int hTab = *(int*)((byte*)tab + 32);
        Module1.SendMessageW(hTab, 4912u, 2u, 0);
        Module1.SendMessageW(hTab, 513u, 0u, 10 << 16 | 100);
        Step("tab click, focus 2: selected " + Module1.SendMessageW(hTab, 4875u, 0u, 0));
        Module1.SendMessageW(hTab, 4912u, 1u, 0);
        // -551 is TCN_SELCHANGE. It is sent as WM_NOTIFY (78) to the tab itself.
        tagNMHDR nm = new tagNMHDR { hwndFrom = hTab, code = unchecked((uint)-551) };
        Module1.SendMessageW(hTab, 78u, 0ul, (long)&nm);
        Step("tab change, focus 1: selected " + Module1.SendMessageW(hTab, 4875u, 0u, 0));
        tagMSG down = new tagMSG { hwnd = hTab, message = 256u, wParam = 40u };
        Step("tab pre-translates Down: " + Module1.CMyTabCtrl_PreTranslateMessage(tab, &down));

        // The main dialog: its config-pin check box and radio pair, with handles the host gives.
        CZentaNexDlg* main = Module1.AfxNew<CZentaNexDlg>(null);
        Module1.CWnd_Create((CWnd*)main, null, null, 0u, null, null, 0u, null);
        int hMain = *(int*)((byte*)main + 32);
        *(int*)((byte*)main + 151016) = Module1.GetDlgItem(hMain, 1001);
        *(int*)((byte*)main + 151272) = Module1.GetDlgItem(hMain, 1002);
        *(int*)((byte*)main + 151400) = Module1.GetDlgItem(hMain, 1003);
        Module1.CZentaNexDlg_OnFirstRadio(main);
        Step("main dialog: first radio");
        Module1.CZentaNexDlg_OnSecondRadio(main);
        Step("main dialog: second radio");
        Module1.SendMessageW(*(int*)((byte*)main + 151016), 241u, 1u, 0);
        Module1.CZentaNexDlg_OnConfigPinClicked(main);
        Step("main dialog: config pin checked");
        Module1.CWnd_EnableWindow((CWnd*)((byte*)main + 150984), 0);
        Step("main dialog: config pin disabled");
        Module1.CZentaNexDlg_UpdateConfigPinState(main);
        Step("main dialog: config pin state");

        // The about box, ended by its OK button (CAboutDlg_OnOK).
        CAboutDlg* about = Module1.AfxNew<CAboutDlg>(null);
        Module1.CWnd_Create((CWnd*)about, null, null, 0u, null, null, 0u, null);
        // OnOK is called directly, and Step then prints the handle field the box holds afterwards.
        Module1.CAboutDlg_OnOK(about);
        Step("about box " + *(int*)((byte*)about + 32) + ": OK");
        return 0;
    }
}
