/*
 * Test component that waits two seconds, registers the BuYuLuaProtol bindings in the shared Lua
 * state, loads the message definitions and runs a script defining Lua encoder and decoder
 * functions. The script first resets BuYuLuaProtol.LuaGetData. The encoder serializes a filled-in
 * response into LuaSendData, and Decode passes LuaGetData to the Lua decoder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LuaProtobufTest : MonoBehaviour {

	static string script =  @"    
BuYuLuaProtol.LuaGetData=''  
               function decoder(str)  
                    local msg = Message_pb.ThreeWayLoginWithDeviceResponse()
                    msg:ParseFromString(str)
                    print('result:'..msg.result..' error_message:'..msg.error_message)
                    print('info.money=============',msg.info.money)
                    print('score.money=============',msg.info.Score.money)
                    for k,v in pairs(msg.info.Score.result) do
                    print(k,v)
                    end
        end

        function encoder()  
print('333333333333')
                         
            local msg = Message_pb.ThreeWayLoginWithDeviceResponse()
                msg.result = 100
                msg.error_message = 'foo0000000000000'
                msg.info.user_dbid = 10000
                msg.info.money = 10000
                msg.info.certification = 'hhhh'
                msg.info.nickname = 'yyyyy'
                msg.info.Score.score = 1111
                msg.info.Score.money = 2222
                table.insert(msg.info.Score.result,1)
                table.insert(msg.info.Score.result,2)
                table.insert(msg.info.Score.result,43)
                
print('4444444444444')
            local pb_data = msg:SerializeToString()
print('5555555555555')
            BuYuLuaProtol.LuaSendData = pb_data
        end
        ";
	
	IEnumerator Start () {
		yield return new WaitForSeconds(2);
		// Registration must come first because the script assigns BuYuLuaProtol.LuaGetData as soon
		// as it runs.
		LuaProtolWrap.Register (UnityToLua.luaMgr.GetL());
		UnityToLua.luaMgr.DoFile("BY/Message_pb.lua");
		UnityToLua.luaMgr.DoString (script);
	}
	

	public static void Decode()
	{
		UnityToLua.luaMgr.CallLuaFunction ("decoder",BuYuLuaProtol.LuaGetData);
	}
}
