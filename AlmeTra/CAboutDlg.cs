using System.Runtime.InteropServices;

/// <summary>
/// The about box, a dialog with no fields of its own.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 208)]
internal unsafe struct CAboutDlg
{
    private fixed byte layout[208];
}
