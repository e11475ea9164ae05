// The host's part that Unity plays with the scene: builds the scene's objects and components with
// the scene's settings and blank art. No game logic lives here.
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilder
{
    public static readonly string[] PanelSlots = { "panel_center", "panel_left", "panel_right", "panel_up", "panel_down", "panel_centerfront" };

    public static void Build()
    {
        GameObject client = new GameObject("ClientObject");
        client.AddComponent<ClientObject>();
        client.AddComponent<UnityToLua>();
        client.AddComponent<AssetsBundleControl>();
        client.AddComponent<GameCentreUpdate>();
        client.AddComponent<GameResUpdate>();
        SoundControl sound = client.AddComponent<SoundControl>();
        sound.aaaaa = new AudioClip[] { AudioClip.Create("main", 1, 1, 44100, false) };
        sound.soundSaveName = "SoundVolume";
        sound.musicSaveName = "MusicVolume";
        sound.VoiceStateName = "VoiceState";
        client.AddComponent<SoundVolumeSync>().isSound = false;
        client.AddComponent<DownLoadLanguage>();

        new GameObject("JavaInterface").AddComponent<JavaInterface>();

        GameObject uis = new GameObject("UIS");
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(uis.transform, false);
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);

        // The controller is added once its slots are set, as the scene holds them before it starts.
        GameObject panel = new GameObject("Panel", typeof(RectTransform));
        panel.transform.SetParent(canvas.transform, false);
        Transform[] slots = new Transform[PanelSlots.Length];
        for (int i = 0; i < PanelSlots.Length; i++)
        {
            slots[i] = UIObject(PanelSlots[i], panel.transform);
        }
        UIObject("images", slots[5]);
        UIObject("PACKAGE", panel.transform);
        UIObject("Bullets", panel.transform);

        panel.SetActive(false);
        UIPanelControl control = panel.AddComponent<UIPanelControl>();
        control.panel_center = slots[0];
        control.panel_left = slots[1];
        control.panel_right = slots[2];
        control.panel_up = slots[3];
        control.panel_down = slots[4];
        control.panel_centerfront = slots[5];
        // The download test's picture is the advert on the resource server.
        control.picUrl = GameCentreUpdate.urlArray[GameCentreUpdate.s_nURLEnviroment] + "Res/login_ad.jpg";
        panel.SetActive(true);
    }

    static Transform UIObject(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}
