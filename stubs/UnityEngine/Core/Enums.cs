// Stand-in for UnityEngine's KeyCode, RuntimePlatform, NetworkReachability and SleepTimeout (Unity's numeric values).
namespace UnityEngine
{
    /// <summary>
    /// Holds only a few members of Unity's enums, with Unity's numbers; other names aren't defined
    /// here.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Joystick1Button0 = 350,
        Joystick1Button1 = 351,
        Joystick1Button2 = 352,
        Joystick1Button3 = 353,
        Joystick1Button4 = 354,
        Joystick1Button5 = 355,
        Joystick1Button6 = 356,
        Joystick1Button7 = 357,
        Joystick1Button8 = 358,
        Joystick1Button9 = 359,
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
