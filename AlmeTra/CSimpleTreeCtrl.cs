using System.Runtime.InteropServices;

/// <summary>
/// A tree control.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)]
internal unsafe struct CSimpleTreeCtrl
{
    /// <summary>
    /// An item of the tree: its children are a vector of 4-byte entries from 20 to 24
    /// (TreeCtrlItem_GetChildCount).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct TreeCtrlItem
    {
        private fixed byte layout[28];
    }

    private fixed byte layout[128];
}
