/*
 * Resizes the background every frame to fit the text: width is characters times wide plus 50,
 * height is 60. For example, 10 characters at the default 25 give 300 by 60.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tip提示控制
/// </summary>
public class TipLabel : MonoBehaviour
{
    public Text TextLable;

    public RectTransform image;

    public float wide = 25f;

    void Start()
    {
        image.sizeDelta = new Vector2(TextLable.text.Length * wide + 50, 60);
    }

    void Update()
    {
        image.sizeDelta = new Vector2(TextLable.text.Length * wide + 50, 60);
    }
}
