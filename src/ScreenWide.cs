using UnityEngine;

/// <summary>
/// The screen size in pixels.
/// </summary>
public class ScreenWide
{
    public static Vector2 GetScreenWide()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}
