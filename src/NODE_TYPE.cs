using UnityEngine;


/// <summary>
/// Members count up from 1, so NODE_TYPE_CHAT is 10; inserting a member shifts every value after
/// it.
/// </summary>
enum NODE_TYPE: int
{
	NODE_TYPE_HALL=1,//hall 门厅
	
	NODE_TYPE_PS,//ps 平台
	
	NODE_TYPE_MC,//mc 管理中心
	
	NODE_TYPE_GS,//gs 游戏服务
	
	NODE_TYPE_CC,//CC 接入中心
	
	NODE_TYPE_CS,//cs 桌子服务
	
	NODE_TYPE_SG,//sg 信令服务器

	NODE_TYPE_IS,//资料服务器
    
    NODE_TYPE_DBE,//db编辑服务器 
	
	NODE_TYPE_CHAT,//聊天服务器
};
