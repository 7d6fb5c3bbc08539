using System.Runtime.InteropServices;

/// <summary>
/// The hex editor's dialog: its controls sit at the offsets DoDataExchange
/// (CHexEditDlg_DoDataExchange) gives, the hex editor at 336.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 1916)]
internal unsafe struct CHexEditDlg
{
    internal static readonly CWndVtbl* Vtbl = Module1.AfxVtbl(
        (void*)(delegate*<CHexEditDlg*, CDataExchange*, void>)&Module1.CHexEditDlg_DoDataExchange,
        (void*)(delegate*<CHexEditDlg*, AFX_MSGMAP*>)&Module1.CHexEditDlg_GetMessageMap, null);

    /// <summary>
    /// What the combo box 1032 chose, 255 for nothing (CHexEditDlg_SetComboChoice).
    /// </summary>
    [FieldOffset(1912)]
    internal byte comboChoice;
}
