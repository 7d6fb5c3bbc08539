using System.Runtime.InteropServices;

/// <summary>
/// A tree control built on CSimpleTreeCtrl.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)]
internal unsafe struct MyNewTreeCtrl
{
    /// <summary>
    /// An item of the tree, shaped like CSimpleTreeCtrl.TreeCtrlItem.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct NewTreeCtrlItem
    {
        private fixed byte layout[28];
    }

    private fixed byte layout[128];
}
