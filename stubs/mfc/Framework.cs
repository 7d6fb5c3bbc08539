// Stand-in for the types of the Win32/MFC host: plain layouts at the offsets the program's
// handlers use, with no real windows behind them. Sizes follow the 32-bit handle fields the
// handlers read (a window's handle at +32, a GDI object's or a DC's at +4).
using System.Runtime.InteropServices;

/// <summary>
/// A window object: at offset 0 the pointer to its class's CWndVtbl, at 32 its handle.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)]
internal unsafe struct CWnd
{
    private fixed byte layout[128];
}

[StructLayout(LayoutKind.Sequential, Size = 208)]
internal unsafe struct CDialog
{
    private fixed byte layout[208];
}

[StructLayout(LayoutKind.Sequential, Size = 128)]
internal unsafe struct CScrollBar
{
    private fixed byte layout[128];
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal unsafe struct CCmdUI
{
    private fixed byte layout[32];
}

/// <summary>
/// A device context: its handle at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal unsafe struct CDC
{
    private fixed byte layout[16];
}

/// <summary>
/// A GDI object: its handle at 4, as in CBitmap and CFont.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CGdiObject
{
    private fixed byte layout[8];
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CBitmap
{
    private fixed byte layout[8];
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CFont
{
    private fixed byte layout[8];
}

/// <summary>
/// A menu: its handle at 4.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CMenu
{
    private fixed byte layout[8];
}

internal struct CPoint
{
    internal int x;
    internal int y;
}

internal unsafe struct COleDataObject
{
    internal void* dataObject;
    internal int autoRelease;
}

/// <summary>
/// The record of a class: its name and the size of its objects.
/// </summary>
internal unsafe struct CRuntimeClass
{
    internal sbyte* m_lpszClassName;
    internal int m_nObjectSize;
}

/// <summary>
/// One data exchange: the direction (1 controls into fields, 0 fields into controls) and the
/// dialog.
/// </summary>
internal unsafe struct CDataExchange
{
    internal int m_bSaveAndValidate;
    internal CWnd* m_pDlgWnd;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal unsafe struct CCreateContext
{
    private fixed byte layout[8];
}

/// <summary>
/// How the host calls a handler: the arguments it takes from the message.
/// </summary>
internal enum AfxSig
{
    End = 0,
    Command,     // void (T*)
    Key,         // void (T*, uint nChar, uint nRepCnt, uint nFlags)
    Scroll,      // void (T*, uint nSBCode, uint nPos, CScrollBar*)
    Mouse,       // void (T*, uint nFlags, CPoint)
    EraseBkgnd,  // int (T*, CDC*)
    DlgCode,     // uint (T*)
    Focus,       // void (T*, CWnd*)
    Size,        // void (T*, uint nType, int cx, int cy)
    Icon,        // HICON__* (T*)
    Notify,      // void (T*, tagNMHDR*, int* pResult)
    CtlColor     // HBRUSH__* (T*, CDC*, CWnd*, uint nCtlColor)
}

/// <summary>
/// One line of a message map: the message, or WM_COMMAND/WM_NOTIFY with the notification code
/// and the control IDs it answers (0 for the window's own notifications), and its handler.
/// </summary>
internal unsafe struct AFX_MSGMAP_ENTRY
{
    internal uint nMessage;
    internal uint nCode;
    internal uint nID;
    internal uint nLastID;
    internal AfxSig nSig;
    internal void* pfn;

    internal AFX_MSGMAP_ENTRY(uint message, uint code, uint id, uint lastId, AfxSig sig, void* handler)
    {
        nMessage = message;
        nCode = code;
        nID = id;
        nLastID = lastId;
        nSig = sig;
        pfn = handler;
    }
}

/// <summary>
/// A class's message map: its entries, ended by one whose nSig is End.
/// </summary>
internal unsafe struct AFX_MSGMAP
{
    internal AFX_MSGMAP_ENTRY* lpEntries;
}

/// <summary>
/// In place of a window class's virtual table: the routines of the class that the framework
/// calls, or null where the class keeps the framework's own.
/// </summary>
internal unsafe struct CWndVtbl
{
    internal void* pfnDoDataExchange;  // void (T*, CDataExchange*)
    internal void* pfnGetMessageMap;   // AFX_MSGMAP* (T*)
    internal void* pfnPreCreateWindow; // int (T*, tagCREATESTRUCTW*)
}

internal struct tagRECT
{
    internal int left;
    internal int top;
    internal int right;
    internal int bottom;
}

internal struct tagNMHDR
{
    internal int hwndFrom;
    internal uint idFrom;
    internal uint code;
}

internal struct tagMSG
{
    internal int hwnd;
    internal uint message;
    internal uint wParam;
    internal int lParam;
    internal uint time;
    internal CPoint pt;
}

/// <summary>
/// The creation parameters, the window style at 32.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
internal struct tagCREATESTRUCTW
{
    [FieldOffset(12)]
    internal int hwndParent;
    [FieldOffset(32)]
    internal int style;
}

internal struct HWND__
{
    internal int unused;
}

internal struct HICON__
{
    internal int unused;
}

internal struct HBRUSH__
{
    internal int unused;
}

namespace ATL
{
    /// <summary>
    /// A string (CString): the handle of its text, kept by the host.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct CStringT
    {
        internal int handle;
    }
}
