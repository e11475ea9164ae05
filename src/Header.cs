/*
 * Packs four node and command header fields back to back.
 */
using UnityEngine;
using System.Runtime.InteropServices; 
 
 	
/// <summary>
/// Pack = 1 gives 1 + 4 + 4 + 2 = 11 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential,Pack = 1)]
public struct Header
{
	public byte m_NodeType;
	public uint m_NodeID;
	public uint m_Reserve;
	public ushort m_Command;
}
