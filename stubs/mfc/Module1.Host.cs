// Stand-in for the Win32/MFC host of the program's handlers: no real windows. It hands out small
// integer handles and keeps, per window handle, the state the calls set or read, plus the caret,
// the keys that are down, the posted messages, the clipboard and local memory blocks. A message
// sent to a window whose object has a message map goes to the handler the map names, as the
// framework does; any other message gets the default processing below.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal unsafe partial class Module1
{
    private sealed class Window
    {
        internal int parent;
        internal int id;
        internal CWnd* obj;
        internal int check;
        internal bool enabled = true;
        internal int trackPos;
        internal int comboSel = -1;
        internal int tabSel = -1;
        internal int tabFocus = -1;
        internal string text = "";
        internal int font;
        internal int[] scrollPos = new int[2];
        internal int redraws;
        internal int endCode = -1;
    }

    private struct CurrentMessage
    {
        internal int hwnd;
        internal uint message;
        internal ulong wParam;
        internal long lParam;
    }

    private static readonly Dictionary<int, Window> windows = new Dictionary<int, Window>();
    private static readonly Dictionary<int, IntPtr> localBlocks = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<int, IntPtr> deviceContexts = new Dictionary<int, IntPtr>();
    private static readonly Dictionary<int, int> bkModes = new Dictionary<int, int>();
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>();
    private static readonly Dictionary<uint, int> clipboard = new Dictionary<uint, int>();
    private static readonly HashSet<int> keysDown = new HashSet<int>();
    private static readonly Stack<CurrentMessage> currentMessages = new Stack<CurrentMessage>();
    internal static readonly List<tagMSG> postedMessages = new List<tagMSG>();
    private static int nextHandle = 1;
    private static int caretOwner, caretWidth, caretHeight, caretX, caretY;
    private static bool caretShown;
    private static CRuntimeClass* dialogClass, tabCtrlClass;

    private static int NewHandle()
    {
        return nextHandle++;
    }

    private static void Zero(void* p, int size)
    {
        for (int i = 0; i < size; i++)
        {
            ((byte*)p)[i] = 0;
        }
    }

    private static Window WindowOf(int hwnd)
    {
        Window w;
        windows.TryGetValue(hwnd, out w);
        return w ?? new Window();
    }

    private static CWnd* ObjectOf(int hwnd)
    {
        return WindowOf(hwnd).obj;
    }

    private static CWndVtbl* VtblOf(CWnd* obj)
    {
        return obj == null ? null : *(CWndVtbl**)obj;
    }

    // The framework's part: objects, class tables and message maps.

    /// <summary>
    /// A zeroed object of T whose class table is vtbl.
    /// </summary>
    internal static T* AfxNew<T>(CWndVtbl* vtbl) where T : unmanaged
    {
        T* obj = (T*)Marshal.AllocHGlobal(sizeof(T));
        Zero(obj, sizeof(T));
        *(CWndVtbl**)obj = vtbl;
        return obj;
    }

    internal static CWndVtbl* AfxVtbl(void* doDataExchange, void* getMessageMap, void* preCreateWindow)
    {
        CWndVtbl* vtbl = (CWndVtbl*)Marshal.AllocHGlobal(sizeof(CWndVtbl));
        vtbl->pfnDoDataExchange = doDataExchange;
        vtbl->pfnGetMessageMap = getMessageMap;
        vtbl->pfnPreCreateWindow = preCreateWindow;
        return vtbl;
    }

    internal static AFX_MSGMAP* AfxMessageMap(params AFX_MSGMAP_ENTRY[] entries)
    {
        AFX_MSGMAP* map = (AFX_MSGMAP*)Marshal.AllocHGlobal(sizeof(AFX_MSGMAP));
        map->lpEntries = (AFX_MSGMAP_ENTRY*)Marshal.AllocHGlobal(sizeof(AFX_MSGMAP_ENTRY) * (entries.Length + 1));
        for (int i = 0; i < entries.Length; i++)
        {
            map->lpEntries[i] = entries[i];
        }
        map->lpEntries[entries.Length] = new AFX_MSGMAP_ENTRY();
        return map;
    }

    private static AFX_MSGMAP_ENTRY* FindEntry(AFX_MSGMAP* map, uint message, ulong wParam, long lParam)
    {
        // Only this one map is searched, unlike MFC, which goes on through the base classes' maps
        // when no entry matches.
        for (AFX_MSGMAP_ENTRY* e = map->lpEntries; e->nSig != AfxSig.End; e++)
        {
            if (message == 273u)
            {
                uint id = (uint)(wParam & 0xFFFF), code = (uint)(wParam >> 16);
                if (e->nMessage == 273u && e->nCode == code && id >= e->nID && id <= e->nLastID)
                    return e;
            }
            else if (message == 78u)
            {
                tagNMHDR* nm = (tagNMHDR*)lParam;
                if (e->nMessage == 78u && e->nCode == nm->code && (e->nID == 0 || (nm->idFrom >= e->nID && nm->idFrom <= e->nLastID)))
                    return e;
            }
            else if (message >= 0x132u && message <= 0x138u)
            {
                if (e->nMessage == 0x19u)
                    return e;
            }
            else if (e->nMessage == message)
            {
                return e;
            }
        }
        return null;
    }

    private static long Dispatch(int hwnd, uint message, ulong wParam, long lParam)
    {
        CWnd* obj = ObjectOf(hwnd);
        CWndVtbl* vtbl = VtblOf(obj);
        if (vtbl == null || vtbl->pfnGetMessageMap == null)
            return DefWindowProc(hwnd, message, wParam, lParam);
        AFX_MSGMAP_ENTRY* e = FindEntry(((delegate*<CWnd*, AFX_MSGMAP*>)vtbl->pfnGetMessageMap)(obj), message, wParam, lParam);
        if (e == null)
            return DefWindowProc(hwnd, message, wParam, lParam);
        currentMessages.Push(new CurrentMessage { hwnd = hwnd, message = message, wParam = wParam, lParam = lParam });
        try
        {
            void* f = e->pfn;
            uint lo = (uint)(lParam & 0xFFFF), hi = (uint)((lParam >> 16) & 0xFFFF);
            switch (e->nSig)
            {
            case AfxSig.Command:
                ((delegate*<CWnd*, void>)f)(obj);
                return 0;
            case AfxSig.Key:
                ((delegate*<CWnd*, uint, uint, uint, void>)f)(obj, (uint)wParam, lo, hi);
                return 0;
            case AfxSig.Scroll:
                ((delegate*<CWnd*, uint, uint, CScrollBar*, void>)f)(obj, (uint)(wParam & 0xFFFF), (uint)((wParam >> 16) & 0xFFFF), (CScrollBar*)ObjectOf((int)lParam));
                return 0;
            case AfxSig.Mouse:
                ((delegate*<CWnd*, uint, CPoint, void>)f)(obj, (uint)wParam, new CPoint { x = (short)lo, y = (short)hi });
                return 0;
            case AfxSig.EraseBkgnd:
                return ((delegate*<CWnd*, CDC*, int>)f)(obj, CDC_FromHandle((int)wParam));
            case AfxSig.DlgCode:
                return ((delegate*<CWnd*, uint>)f)(obj);
            case AfxSig.Focus:
                ((delegate*<CWnd*, CWnd*, void>)f)(obj, ObjectOf((int)wParam));
                return 0;
            case AfxSig.Size:
                ((delegate*<CWnd*, uint, int, int, void>)f)(obj, (uint)wParam, (int)lo, (int)hi);
                return 0;
            case AfxSig.Icon:
                return (long)((delegate*<CWnd*, HICON__*>)f)(obj);
            case AfxSig.Notify:
                int result = 0;
                ((delegate*<CWnd*, tagNMHDR*, int*, void>)f)(obj, (tagNMHDR*)lParam, &result);
                return result;
            case AfxSig.CtlColor:
                return (long)((delegate*<CWnd*, CDC*, CWnd*, uint, HBRUSH__*>)f)(obj, CDC_FromHandle((int)wParam), ObjectOf((int)lParam), message - 0x132u);
            }
            return 0;
        }
        finally
        {
            currentMessages.Pop();
        }
    }

    /// <summary>
    /// The default processing of a message: the state of buttons, trackbars, combo boxes, tab
    /// controls and fonts.
    /// </summary>
    private static long DefWindowProc(int hwnd, uint message, ulong wParam, long lParam)
    {
        Window w = WindowOf(hwnd);
        int old;
        switch (message)
        {
        case 48u: // WM_SETFONT
            w.font = (int)wParam;
            if (lParam != 0)
                w.redraws++;
            return 0;
        case 49u: // WM_GETFONT
            return w.font;
        case 240u: // BM_GETCHECK
            return w.check;
        case 241u: // BM_SETCHECK
            w.check = (int)wParam;
            return 0;
        case 327u: // CB_GETCURSEL
            return w.comboSel;
        // Any index is stored and returned, unlike Win32, which gives CB_ERR for an index past the
        // items or for -1.
        case 334u: // CB_SETCURSEL
            w.comboSel = (int)wParam;
            return w.comboSel;
        case 1024u: // TBM_GETPOS
            return w.trackPos;
        case 1029u: // TBM_SETPOS
            w.trackPos = (int)lParam;
            return 0;
        case 4875u: // TCM_GETCURSEL
            return w.tabSel;
        case 4876u: // TCM_SETCURSEL
            old = w.tabSel;
            w.tabSel = (int)wParam;
            return old;
        case 4911u: // TCM_GETCURFOCUS
            return w.tabFocus;
        case 4912u: // TCM_SETCURFOCUS
            w.tabFocus = (int)wParam;
            return 0;
        }
        return 0;
    }

    // Win32 calls.

    internal static int SendMessageW(int hWnd, uint Msg, uint wParam, int lParam)
    {
        return (int)Dispatch(hWnd, Msg, wParam, lParam);
    }

    internal static int SendMessageW(int hWnd, uint Msg, void* wParam, int lParam)
    {
        return (int)Dispatch(hWnd, Msg, (ulong)wParam, lParam);
    }

    internal static int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        return (int)Dispatch((int)hWnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// The full-width form, for a pointer in lParam (WM_NOTIFY).
    /// </summary>
    internal static long SendMessageW(int hWnd, uint Msg, ulong wParam, long lParam)
    {
        return Dispatch(hWnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// The message is only recorded in postedMessages and never delivered, unlike Win32, which
    /// queues it for the window's procedure.
    /// </summary>
    internal static int PostMessageW(int hWnd, uint Msg, uint wParam, int lParam)
    {
        postedMessages.Add(new tagMSG { hwnd = hWnd, message = Msg, wParam = wParam, lParam = lParam });
        return 1;
    }

    internal static int RedrawWindow(int hWnd, int lprcUpdate, int hrgnUpdate, uint flags)
    {
        WindowOf(hWnd).redraws++;
        return 1;
    }

    internal static int SetScrollPos(int hWnd, int nBar, int nPos, int bRedraw)
    {
        Window w = WindowOf(hWnd);
        int old = w.scrollPos[nBar & 1];
        w.scrollPos[nBar & 1] = nPos;
        return old;
    }

    internal static int GetScrollPos(int hWnd, int nBar)
    {
        return WindowOf(hWnd).scrollPos[nBar & 1];
    }

    internal static int CreateCaret(int hWnd, int hBitmap, int nWidth, int nHeight)
    {
        caretOwner = hWnd;
        caretWidth = nWidth;
        caretHeight = nHeight;
        caretX = caretY = 0;
        caretShown = false;
        return 1;
    }

    internal static int DestroyCaret()
    {
        caretOwner = 0;
        caretShown = false;
        return 1;
    }

    internal static int SetCaretPos(int X, int Y)
    {
        caretX = X;
        caretY = Y;
        return caretOwner != 0 ? 1 : 0;
    }

    internal static int GetCaretPos(CPoint* lpPoint)
    {
        lpPoint->x = caretX;
        lpPoint->y = caretY;
        return caretOwner != 0 ? 1 : 0;
    }

    /// <summary>
    /// A single call shows the caret after any number of HideCaret calls, unlike Win32, where hides
    /// add up and each needs its own ShowCaret.
    /// </summary>
    internal static int ShowCaret(int hWnd)
    {
        caretShown = caretOwner != 0 && caretOwner == hWnd;
        return caretShown ? 1 : 0;
    }

    internal static int HideCaret(int hWnd)
    {
        caretShown = false;
        return caretOwner == hWnd ? 1 : 0;
    }

    internal static int ReleaseCapture()
    {
        return 1;
    }

    /// <summary>
    /// Only the pressed bit is reported; the toggle bit that Win32 sets in the low-order bit is
    /// never set.
    /// </summary>
    internal static short GetKeyState(int nVirtKey)
    {
        return keysDown.Contains(nVirtKey) ? unchecked((short)0x8000) : (short)0;
    }

    /// <summary>
    /// A key pressed (dwFlags 0) or released (KEYEVENTF_KEYUP, 2).
    /// </summary>
    internal static void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo)
    {
        if ((dwFlags & 2u) != 0)
            keysDown.Remove(bVk);
        else
            keysDown.Add(bVk);
    }

    internal static int LoadBitmapW(int hInstance, ushort lpBitmapName)
    {
        return hInstance != 0 ? NewHandle() : 0;
    }

    internal static int LoadMenuW(int hInstance, ushort lpMenuName)
    {
        return hInstance != 0 ? NewHandle() : 0;
    }

    internal static int GetStockObject(int i)
    {
        return 0x1000 + i;
    }

    internal static int SetBkMode(int hdc, int mode)
    {
        int old;
        bkModes.TryGetValue(hdc, out old);
        bkModes[hdc] = mode;
        return old == 0 ? 2 : old;
    }

    internal static int GetDC(int hWnd)
    {
        return NewHandle();
    }

    internal static int ReleaseDC(int hWnd, int hDC)
    {
        bkModes.Remove(hDC);
        return hDC != 0 ? 1 : 0;
    }

    internal static int EnableWindow(int hWnd, int bEnable)
    {
        Window w = WindowOf(hWnd);
        bool wasDisabled = !w.enabled;
        w.enabled = bEnable != 0;
        return wasDisabled ? 1 : 0;
    }

    internal static int IsWindowEnabled(int hWnd)
    {
        return WindowOf(hWnd).enabled ? 1 : 0;
    }

    /// <summary>
    /// The child of a dialog with that ID; as if from the dialog's template, it comes to exist
    /// when it is first asked for.
    /// </summary>
    internal static int GetDlgItem(int hDlg, int nIDDlgItem)
    {
        foreach (KeyValuePair<int, Window> w in windows)
        {
            if (w.Value.parent == hDlg && w.Value.id == nIDDlgItem)
                return w.Key;
        }
        // Unlike Win32, which returns NULL for an ID the dialog lacks, any ID gets a new child
        // here.
        int hwnd = NewHandle();
        windows[hwnd] = new Window { parent = hDlg, id = nIDDlgItem };
        return hwnd;
    }

    internal static int OpenClipboard(int hWndNewOwner)
    {
        return 1;
    }

    internal static int EmptyClipboard()
    {
        clipboard.Clear();
        return 1;
    }

    internal static int SetClipboardData(uint uFormat, int hMem)
    {
        clipboard[uFormat] = hMem;
        return hMem;
    }

    internal static int GetClipboardData(uint uFormat)
    {
        int hMem;
        return clipboard.TryGetValue(uFormat, out hMem) ? hMem : 0;
    }

    internal static int CloseClipboard()
    {
        return 1;
    }

    /// <summary>
    /// A block of uBytes bytes, zeroed with LMEM_ZEROINIT (0x40).
    /// </summary>
    internal static int LocalAlloc(uint uFlags, uint uBytes)
    {
        IntPtr p = Marshal.AllocHGlobal((int)Math.Max(uBytes, 1u));
        if ((uFlags & 0x40u) != 0)
            Zero((void*)p, (int)uBytes);
        int h = NewHandle();
        localBlocks[h] = p;
        return h;
    }

    internal static void* LocalLock(int hMem)
    {
        IntPtr p;
        return localBlocks.TryGetValue(hMem, out p) ? (void*)p : null;
    }

    internal static int LocalUnlock(int hMem)
    {
        return 0;
    }

    /// <summary>
    /// Resizes the block; the handle stays the same.
    /// </summary>
    internal static int LocalReAlloc(int hMem, uint uBytes, uint uFlags)
    {
        IntPtr p;
        if (!localBlocks.TryGetValue(hMem, out p))
            return 0;
        // uFlags is ignored, so LMEM_ZEROINIT does not zero the added bytes as it does in Win32.
        localBlocks[hMem] = Marshal.ReAllocHGlobal(p, (IntPtr)Math.Max(uBytes, 1u));
        return hMem;
    }

    internal static int LocalFree(int hMem)
    {
        IntPtr p;
        if (!localBlocks.TryGetValue(hMem, out p))
            return hMem;
        Marshal.FreeHGlobal(p);
        localBlocks.Remove(hMem);
        return 0;
    }

    // Framework calls.

    /// <summary>
    /// The dialog's data exchange through its own exchange routine: 1 controls into fields, 0
    /// fields into controls.
    /// </summary>
    internal static int CWnd_UpdateData(CWnd* a, int bSaveAndValidate)
    {
        CWndVtbl* vtbl = VtblOf(a);
        if (vtbl != null && vtbl->pfnDoDataExchange != null)
        {
            CDataExchange dx = new CDataExchange { m_bSaveAndValidate = bSaveAndValidate, m_pDlgWnd = a };
            ((delegate*<CWnd*, CDataExchange*, void>)vtbl->pfnDoDataExchange)(a, &dx);
        }
        return 1;
    }

    /// <summary>
    /// Enables or disables the window.
    /// </summary>
    internal static int CWnd_EnableWindow(CWnd* a, int bEnable)
    {
        return EnableWindow(*(int*)((byte*)a + 32), bEnable);
    }

    /// <summary>
    /// The default processing of the message being handled.
    /// </summary>
    internal static HICON__* CWnd_Default(CWnd* a)
    {
        if (currentMessages.Count == 0)
            return null;
        CurrentMessage m = currentMessages.Peek();
        return (HICON__*)DefWindowProc(m.hwnd, m.message, m.wParam, m.lParam);
    }

    /// <summary>
    /// Ends the dialog with OK (1).
    /// </summary>
    internal static void CDialog_OnOK(CDialog* a)
    {
        // Only the end code is recorded; MFC's OnOK first runs UpdateData(TRUE) and ends the
        // dialog only if that succeeds.
        WindowOf(*(int*)((byte*)a + 32)).endCode = 1;
    }

    /// <summary>
    /// Attaches a handle to a GDI object.
    /// </summary>
    internal static int CGdiObject_Attach(CGdiObject* a, void* hObject)
    {
        *(int*)((byte*)a + 4) = (int)hObject;
        return hObject != null ? 1 : 0;
    }

    /// <summary>
    /// Attaches a handle to a menu.
    /// </summary>
    internal static int CMenu_Attach(CMenu* a, int hMenu)
    {
        *(int*)((byte*)a + 4) = hMenu;
        return hMenu != 0 ? 1 : 0;
    }

    /// <summary>
    /// The default step before a window is created: nothing to change.
    /// </summary>
    internal static int CWnd_PreCreateWindow(CWnd* a, tagCREATESTRUCTW* cs)
    {
        return 1;
    }

    /// <summary>
    /// Creates the window: the class's step before creation (or CWnd_PreCreateWindow), then a
    /// handle at +32, as a child with nID where there is a parent.
    /// </summary>
    internal static int CWnd_Create(CWnd* a, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID, CCreateContext* pContext)
    {
        tagCREATESTRUCTW cs = new tagCREATESTRUCTW { style = (int)dwStyle, hwndParent = pParentWnd == null ? 0 : *(int*)((byte*)pParentWnd + 32) };
        CWndVtbl* vtbl = VtblOf(a);
        int ok = vtbl != null && vtbl->pfnPreCreateWindow != null
            ? ((delegate*<CWnd*, tagCREATESTRUCTW*, int>)vtbl->pfnPreCreateWindow)(a, &cs)
            : CWnd_PreCreateWindow(a, &cs);
        if (ok == 0)
            return 0;
        int hwnd = cs.hwndParent != 0 ? GetDlgItem(cs.hwndParent, (int)nID) : NewHandle();
        if (!windows.ContainsKey(hwnd))
            windows[hwnd] = new Window();
        windows[hwnd].obj = a;
        *(int*)((byte*)a + 32) = hwnd;
        return 1;
    }

    /// <summary>
    /// The default scroll processing.
    /// </summary>
    internal static void CWnd_OnHScroll(CWnd* a, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
        CWnd_Default(a);
    }

    /// <summary>
    /// Releases the data object.
    /// </summary>
    internal static void COleDataObject_Release(COleDataObject* a)
    {
        // The pointers are only cleared; MFC also releases the data object when autoRelease is
        // set.
        a->dataObject = null;
        a->autoRelease = 0;
    }

    /// <summary>
    /// The default control-colour brush.
    /// </summary>
    internal static HBRUSH__* CWnd_OnCtlColor(CWnd* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        return (HBRUSH__*)GetStockObject(0);
    }

    /// <summary>
    /// The default message pre-translation: not handled.
    /// </summary>
    internal static int CWnd_PreTranslateMessage(CWnd* a, tagMSG* pMsg)
    {
        return 0;
    }

    /// <summary>
    /// The CDC object of a DC handle.
    /// </summary>
    internal static CDC* CDC_FromHandle(int hDC)
    {
        IntPtr p;
        if (!deviceContexts.TryGetValue(hDC, out p))
        {
            p = Marshal.AllocHGlobal(sizeof(CDC));
            Zero((void*)p, sizeof(CDC));
            *(int*)((byte*)p + 4) = hDC;
            deviceContexts[hDC] = p;
        }
        return (CDC*)p;
    }

    internal static int AfxFindResourceHandle(ushort lpszName, int lpszType)
    {
        return 1;
    }

    private static CRuntimeClass* RuntimeClass(string name, int size)
    {
        CRuntimeClass* c = (CRuntimeClass*)Marshal.AllocHGlobal(sizeof(CRuntimeClass));
        c->m_lpszClassName = (sbyte*)Marshal.StringToHGlobalAnsi(name);
        c->m_nObjectSize = size;
        return c;
    }

    /// <summary>
    /// The record of the dialog class.
    /// </summary>
    internal static CRuntimeClass* CDialog_GetThisClass()
    {
        return dialogClass != null ? dialogClass : (dialogClass = RuntimeClass("CDialog", sizeof(CDialog)));
    }

    /// <summary>
    /// The record of the tab control class.
    /// </summary>
    internal static CRuntimeClass* CTabCtrl_GetThisClass()
    {
        return tabCtrlClass != null ? tabCtrlClass : (tabCtrlClass = RuntimeClass("CTabCtrl", sizeof(CWnd)));
    }

    private static int DlgItem(CDataExchange* pDX, int nIDC)
    {
        return GetDlgItem(*(int*)((byte*)pDX->m_pDlgWnd + 32), nIDC);
    }

    internal static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        if (*(int*)((byte*)rControl + 32) != 0)
            return;
        int hwnd = DlgItem(pDX, nIDC);
        windows[hwnd].obj = rControl;
        *(int*)((byte*)rControl + 32) = hwnd;
    }

    internal static void DDX_Check(CDataExchange* pDX, int nIDC, int* value)
    {
        Window w = windows[DlgItem(pDX, nIDC)];
        if (pDX->m_bSaveAndValidate != 0)
            *value = w.check;
        else
            w.check = *value;
    }

    /// <summary>
    /// The group is the button nIDC and the buttons with the following IDs that exist; the value
    /// is the index of the checked one, -1 for none.
    /// </summary>
    internal static void DDX_Radio(CDataExchange* pDX, int nIDC, int* value)
    {
        int hDlg = *(int*)((byte*)pDX->m_pDlgWnd + 32);
        List<Window> group = new List<Window> { windows[DlgItem(pDX, nIDC)] };
        // The group is IDs counting up until one has no window yet, unlike MFC, which follows the
        // dialog's WS_GROUP styles.
        for (int id = nIDC + 1; ; id++)
        {
            Window next = null;
            foreach (Window w in windows.Values)
            {
                if (w.parent == hDlg && w.id == id)
                    next = w;
            }
            if (next == null)
                break;
            group.Add(next);
        }
        if (pDX->m_bSaveAndValidate != 0)
        {
            *value = group.FindIndex(w => w.check != 0);
            return;
        }
        for (int i = 0; i < group.Count; i++)
        {
            group[i].check = i == *value ? 1 : 0;
        }
    }

    internal static void DDX_Text(CDataExchange* pDX, int nIDC, ATL.CStringT* value)
    {
        Window w = windows[DlgItem(pDX, nIDC)];
        if (pDX->m_bSaveAndValidate == 0)
        {
            string text;
            w.text = strings.TryGetValue(value->handle, out text) ? text : "";
            return;
        }
        if (value->handle == 0)
            value->handle = NewHandle();
        strings[value->handle] = w.text;
    }

    /// <summary>
    /// What the host recorded, in one line.
    /// </summary>
    internal static string AfxHostState()
    {
        StringBuilder s = new StringBuilder();
        s.AppendFormat("caret {0}", caretOwner == 0 ? "none" : string.Format("{0}x{1} at ({2},{3}){4}", caretWidth, caretHeight, caretX, caretY, caretShown ? "" : " hidden"));
        List<string> disabled = new List<string>(), checks = new List<string>(), ended = new List<string>();
        foreach (KeyValuePair<int, Window> w in windows)
        {
            string name = w.Value.id != 0 ? w.Value.id.ToString() : "#" + w.Key;
            if (!w.Value.enabled)
                disabled.Add(name);
            if (w.Value.check != 0)
                checks.Add(name + "=" + w.Value.check);
            if (w.Value.endCode != -1)
                ended.Add(name + "=" + w.Value.endCode);
        }
        s.AppendFormat("; disabled [{0}]; checked [{1}]; ended [{2}]; pin {3}; posted [", string.Join(" ", disabled), string.Join(" ", checks), string.Join(" ", ended), ax9ConfigPin);
        foreach (tagMSG m in postedMessages)
        {
            s.AppendFormat(" {0}({1},{2})", m.message, m.wParam, m.lParam);
        }
        return s.Append(" ]").ToString();
    }
}
