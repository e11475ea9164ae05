/*
 * Packs five header fields in the order they are declared, with no padding.
 */
using UnityEngine;
using System.Runtime.InteropServices;




/// <summary>
/// Pack = 1 gives 1 + 2 + 2 + 4 + 2 = 11 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential,Pack = 1)]
public struct HEAD_BASE
{
	public byte iTargetType;
	public ushort iServerID;
	public ushort reve;
	public uint dwReserve;
	public ushort nCommand;
}
