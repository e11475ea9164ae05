/*
 * Creates a Lua state at Start and runs an embedded script that instantiates a loading panel and
 * defines luaSum and luaString. An OnGUI form with two text fields and a button calls one of these
 * functions on the entered text. The state is closed in OnDestroy.
 */
using UnityEngine;
using LuaInterface;

public class ULuaTest : MonoBehaviour
{

    private LuaState LS;

    public string str = "";

    /// <summary>
    /// Runs once at Start. It imports Unity types through luanet, instantiates the loading panel
    /// from Resources and defines the functions the calculate button calls.
    /// </summary>
    private string script = @"
            luanet.load_assembly('UnityEngine')
			luanet.load_assembly('Assembly-CSharp')
			
			Demo = luanet.import_type('LuaCallBack')
			Camera = luanet.import_type('UnityEngine.Camera')
			Vector3 = luanet.import_type('UnityEngine.Vector3');
			Resources = luanet.import_type('UnityEngine.Resources')
            GameObject = luanet.import_type('UnityEngine.GameObject')

			local gg=GameObject.Instantiate(Resources.Load('BY/Panel_Loading'));
			print('和第四个附件');
			function luaSum(a, b) return a + b end
			function luaString(a, b) return a .. b end
			--local texture = go:AddComponent('Image');
			--texture.mainTexture = Resources.Load('ipad');
			--texture:MakePixelPerfect();
        ";
    private string str1 = "1";
    private string str2 = "1";
    void Start()
    {
        LS = new LuaState();
        LS.DoString(script);
    }

    void OnDestroy()
    {
        // LS stays null if Start never ran, so Close is skipped.
        if (LS != null)
        {
            LS.Close();
        }
    }


    void Update()
    {
    }

    void OnGUI()
    {
        str1 = GUI.TextField(new Rect(10, 10, 50, 20), str1);
        str2 = GUI.TextField(new Rect(60, 10, 50, 20), str2);

        if (GUI.Button(new Rect(10, 40, 100, 20), "计算"))
        {
            int nNum;
            LuaFunction func;
            // luaSum is chosen only when both fields parse as integers; the strings are still
            // passed, and Lua's + converts "1" and "2" to 3. Otherwise luaString joins them, for
            // example "2" and "x" into "2x".
            if (int.TryParse(str1, out nNum) && int.TryParse(str2, out nNum))
            {
                func = LS.GetFunction("luaSum");
            }
            else
            {
                func = LS.GetFunction("luaString");
            }
            object[] result = func.Call(str1, str2);
        }
    }
}
