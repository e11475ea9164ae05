/*
 * JavaInterface receives messages from the Java side by method name, logs them, and forwards each
 * payment result to the Lua OnPayResponse function tagged with its channel. LogSystem prefixes log
 * lines with a timestamp and buffers them. Once the buffer exceeds 2048 characters, it appends
 * them to a file.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;

public class JavaInterface:MonoBehaviour
{   	
	public JavaInterface ()
	{		
	}
	
	void Start ()
	{	
		Debug.Log("JavaInterface Scripte Start~!!!!!");
	}
	
	//Java side>> need Unity3d Main-Thread for Java Message implemention	
	void OnJavaMessage(string strMsg)
	{
		Debug.Log(strMsg);
	}


	void OnPayResponse(string strMsg)
	{

		Debug.Log("Unity JavaInterface OnPayResponse~~~!!!");
		Debug.Log(strMsg);
		// All four payment callbacks call the same Lua function, which tells channels apart by the
		// first argument.
		UnityToLua.CallLua("OnPayResponse","Unknow", strMsg);
	}

	void OnAliPayResponse(string strMsg)
	{
		Debug.Log("Unity JavaInterface OnAliPayResponse~~~!!!");
		Debug.Log(strMsg);
		UnityToLua.CallLua("OnPayResponse","AliPay", strMsg);
	}

	void OnUnionPayResponse(string strMsg)
	{
		Debug.Log("Unity JavaInterface OnUnionPayResponse~~~!!!");
		Debug.Log(strMsg);
		UnityToLua.CallLua("OnPayResponse","UnionPay", strMsg);
	}

	void OnWeiXinPayResponse(string strMsg)
	{
		Debug.Log("Unity JavaInterface OnWeiXinPayResponse~~~!!!");
		Debug.Log(strMsg);
		UnityToLua.CallLua("OnPayResponse","WeiXinPay", strMsg);
	}
}

 
public class LogSystem
{
	public LogSystem()
	{
	}
	private static string s_sFilePath = "/mnt/sdcard/qp.game.cache/DebugLog.log";
	private static string s_sBuff = string.Empty;

	public static void SetSavePath(string sPath)
	{
		s_sFilePath = sPath;
	}
		
	public static void Log(string sMess)
	{
		// Each line gets a local timestamp and CRLF, and goes both to the Unity console and the
		// buffer.
		string logStr = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " "  + sMess + "\r\n";
		Debug.Log(logStr);
		s_sBuff += logStr;
		// Lines stay only in memory until the buffer passes 2048 characters; Flush must be called
		// to save a shorter tail.
		if(s_sBuff.Length > 2048)
		{
			Flush();
		}

	}


	public static void Flush()
	{
		OnSave();
		// The buffer is emptied after OnSave whether or not the write succeeded.
		s_sBuff = string.Empty;
	}

	public static void OnSave()//另存为文件 
	{
		
		string sDirectory = Path.GetDirectoryName(s_sFilePath);
		Debug.Log("sDirectory is "+sDirectory);
		if(!Directory.Exists(sDirectory)) // 如果不存在
		{				
			Debug.Log(sDirectory + "Cach Directory is inexists,Create it~!");
			Directory.CreateDirectory(sDirectory);
		}
		FileStream fs;
		// Existing log files are appended to; a missing directory is created first.
		if(File.Exists(s_sFilePath))
		{
			fs = new FileStream(s_sFilePath, FileMode.Append);
		}
		else
		{
			fs = new FileStream(s_sFilePath, FileMode.OpenOrCreate);
		}
		StreamWriter sw;
		sw = new StreamWriter(fs, System.Text.Encoding.Default);
		try
		{
			sw.Write(s_sBuff);
			fs.Flush();
			sw.Close();
			fs.Dispose();
			fs.Close();
		}
		catch(Exception e)
		{
			Debug.LogError("write file error:" + s_sFilePath);
			Debug.LogError(e);
		}
		finally
		{
			if(fs != null)
			{
				fs.Close();
			}
		}
		
	}

	
}
