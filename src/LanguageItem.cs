/*
 * Binds a Text and/or an Image on the same object to a language key. On Start it creates Language
 * if needed, which queues the "chinese" bundle for DownLoadLanguage to load. It then subscribes to
 * the refresh event, so the text, font and sprite are set again each time a bundle finishes
 * loading.
 */
using UnityEngine;
using UnityEngine.UI;
public class LanguageItem : MonoBehaviour
{
    private Text myText;
    private Image myImage;
    public string key;

    // Use this for initialization
    void Start()
    {
        if (this.transform.GetComponent<Text>())
            myText = this.transform.GetComponent<Text>();
        if (this.transform.GetComponent<Image>())
            myImage = this.transform.GetComponent<Image>();
        if (Language.La == null)
            Language.Init();

       
        // The text is set here when the loaded language already has the key, and again each time
        // a language bundle finishes loading.
        Language.La.listenHand += RefreshThis;
        if (Language.La.GetLanguage(key) != string.Empty)
            RefreshThis();


    }

    void OnDestroy()
    {
        // Unsubscribing here stops the shared Language event from calling into a destroyed item.
        Language.La.listenHand -= RefreshThis;

    }
    private void RefreshThis()
    {
        if (Language.La == null)
            return;
        if (myText != null)
        {
            myText.text = Language.La.GetLanguage(key);
            if (Language.La.fonts != null)
                myText.font = Language.La.fonts;
        }
        // A failure while loading the sprite is caught and logged with the bundle name and the
        // key, so the text update above still stands.
        try
        {
            if (myImage != null)
                myImage.sprite = Language.La.assets.LoadAsset(key, typeof(Sprite)) as Sprite;
        }
        catch (System.Exception)
        {
            Debug.Log(Language.La.assets.name + "中没有资源图片：" + key);
        }

    }
}
