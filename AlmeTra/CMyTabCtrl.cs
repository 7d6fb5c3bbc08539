using System.Runtime.InteropServices;

/// <summary>
/// The tab control: the brush at 128, the flag that enables it at 132, the item at 176.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 180)]
internal unsafe struct CMyTabCtrl
{
    internal static readonly CWndVtbl* Vtbl = Module1.AfxVtbl(null,
        (void*)(delegate*<CMyTabCtrl*, AFX_MSGMAP*>)&Module1.CMyTabCtrl_GetMessageMap, null);

    private fixed byte layout[180];
}
