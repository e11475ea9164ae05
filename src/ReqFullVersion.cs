using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// Eight 4-byte ints with no padding make 32 bytes; field order is the byte order of the record.
/// </summary>
[StructLayout(LayoutKind.Sequential,Pack = 1)]
public struct ReqFullVersion
{
	public	int		nError;			// 错误码
	public	int		nGameID;        // 小游戏号
	public	int		lVersion;       // 大厅版本号
	/// <summary>
	/// Holds a TAG_Platform_Type value as a plain int.
	/// </summary>
	public	int		lPlatform;      // 更新类型  见TAG_Platform_Type
	public  int		lUpdateFlag;    // 更新类型， 见GAME_VERSION_UPDATE
	public	int		lBigVersion;    // 大版本号
	public	int		lVersionSize;	// 总版本大小
	public	int		lReserved1;
}
