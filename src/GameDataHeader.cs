/*
 * Lays a Header out directly before an int tag, with no padding between them.
 */
using UnityEngine;
using System.Runtime.InteropServices;
/// <summary>
/// With Pack = 1 the struct takes 11 + 4 = 15 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential,Pack = 1)]
public struct GameDataHeader
{
	public Header header;
	public int tag;
}
