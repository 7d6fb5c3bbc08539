using System.Runtime.InteropServices;

/// <summary>
/// The main dialog. Its buttons sit at 150984, 151240 and 151368, each with its handle at +32.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 151496)]
internal unsafe struct CZentaNexDlg
{
    private fixed byte layout[151496];
}
