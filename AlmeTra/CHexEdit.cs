using System.Runtime.InteropServices;

/// <summary>
/// The hex editor control. Module1 reaches its fields by offset: the window handle at 32, the
/// data handle at 128, the length at 132, the first shown byte at 136, the caret address at 140,
/// the edit mode at 144, the selection at 148/152, the bytes per row at 156, the visible rows at
/// 160, the column flags at 164 to 176, the font at 188 and the metrics at 196 to 212.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 232)]
internal unsafe struct CHexEdit
{
    /// <summary>
    /// Where the caret stands: the address column, the text column, or the high or low digit of
    /// a byte in the hex column.
    /// </summary>
    internal enum EDITMODE
    {
        EDIT_NONE = 0,
        EDIT_ASCII = 1,
        EDIT_HIGH = 2,
        EDIT_LOW = 3
    }

    internal static readonly CWndVtbl* Vtbl = Module1.AfxVtbl(null,
        (void*)(delegate*<CHexEdit*, AFX_MSGMAP*>)&Module1.CHexEdit_GetMessageMap,
        (void*)(delegate*<CHexEdit*, tagCREATESTRUCTW*, int>)&Module1.CHexEdit_PreCreateWindow);

    private fixed byte layout[232];
}
