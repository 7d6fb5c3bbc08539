using System.Runtime.InteropServices;

/// <summary>
/// A PDO mapping table: the object count of each PDO as a ushort from 44, and from 76 the
/// 4-byte entries shaped like VALMETOLib.OBJ_ENTRY_T (bit size, subindex, 16-bit index), those of
/// each PDO after the ones before it (CZentaNexDlg_SetPdoTableEntry).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 588)]
internal unsafe struct pdo_config_t
{
    [FieldOffset(44)]
    internal fixed ushort ObjsCnt[16];

    [FieldOffset(76)]
    internal fixed uint Table[128];
}
