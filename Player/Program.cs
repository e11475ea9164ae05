// The start: sets the stand-in engine up as the device would be, points the code's server settings
// at the options, builds the scene and runs frames until the app quits or the time limit passes.
// Options: --root <folder holding Assets/> --persistent <writable folder>
//          --version-server <host:port> --resource-url <url ending in /> --time-limit <seconds>
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = Directory.GetCurrentDirectory();
        string persistent = Path.Combine(root, "persistent");
        float timeLimit = 60;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = Path.GetFullPath(args[i + 1]); break;
                case "--persistent": persistent = Path.GetFullPath(args[i + 1]); break;
                case "--version-server": GameCentreUpdate.urlUpdateSvrArray[GameCentreUpdate.s_nURLEnviroment] = args[i + 1]; break;
                case "--resource-url": GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] = args[i + 1]; break;
                case "--time-limit": timeLimit = float.Parse(args[i + 1]); break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        StandIn.DataRoot = root;
        StandIn.PersistentDataPath = persistent;
        SceneBuilder.Build();
        StandIn.Run(timeLimit, () =>
        {
            Watch();
            return false;
        });
        return 0;
    }

    static string s_shown = string.Empty;

    // What a person would see: the panels under panel_center and the Loading panel's progress.
    static void Watch()
    {
        GameObject center = GameObject.Find("UIS/Canvas/Panel/panel_center");
        string shown = string.Empty;
        for (int i = 0; center != null && i < center.transform.childCount; i++)
        {
            Transform child = center.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                Text progress = child.name == "Loading" ? child.Find("progress").GetComponent<Text>() : null;
                shown += " " + child.name + (progress != null ? " " + progress.text : string.Empty);
            }
        }
        if (shown != s_shown)
        {
            s_shown = shown;
            Debug.Log("[screen] panel_center:" + shown);
        }
    }
}
