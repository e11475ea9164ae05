/*
 * Sizes and raises one ball in a scrolling row by its horizontal distance from a tagpoint marker.
 * Its sprite comes from the "pics" asset bundle, picked by the parent's name. On click it asks the
 * enclosing ScrollbarItemCenter to centre on that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallItemStatus : MonoBehaviour
{
    public RectTransform RT;
    public Transform tagpoint;
    public float pointY = 1.5f;
    public float MaxY = 60;
    public float size = 0.05f;
    public float maxSize = 2.6f;
    public Image ballimage;
    public Button buttonItem;
    private float sizeLimit;

    // Use this for initialization
    void Start()
    {
        if (RT == null)
        {
            RT = transform.GetComponent<RectTransform>();
        }
        if (tagpoint == null)
        {
            // Looks three levels up for a child named tagpoint; if none is found, LateUpdate does
            // nothing.
            tagpoint = transform.parent.parent.parent.FindChild("tagpoint");
        }
        if (buttonItem != null)
        {
            buttonItem.onClick.AddListener(OnClickThis);
        }
        Sprite tempSprite = AssetsBundleControl.GameAssetsDic["pics"].LoadAsset("ball_" + transform.parent.name, typeof(Sprite)) as Sprite;
        if (tempSprite == null)
        {
            tempSprite = AssetsBundleControl.GameAssetsDic["pics"].LoadAsset("ball_" + 0, typeof(Sprite)) as Sprite;
        }
        ballimage.sprite = tempSprite;
    }

    void OnClickThis()
    {
        // The parent's name must parse as the item's integer index.
        transform.GetComponentInParent<ScrollbarItemCenter>().SetPoint(int.Parse(transform.parent.name));
        Debug.Log("name:"+transform.parent.name);
    }

    // Update is called once per frame
    void LateUpdate ()
    {
        if (tagpoint == null)
            return;
        // With d as the world x distance to tagpoint, d = 20 gives scale 2.6 - 20 × 0.05 = 1.6 and
        // height 60 - 20 × 1.5 = 30. From d = 52 on the scale stays at 0, while the height keeps
        // dropping.
        sizeLimit = maxSize - Mathf.Abs(RT.position.x - tagpoint.position.x) * size;
        if (sizeLimit < 0)
        {
            sizeLimit = 0;
        }
        RT.localPosition = new Vector3(RT.localPosition.x, MaxY - Mathf.Abs(RT.position.x - tagpoint.position.x) * pointY, 0);
        RT.localScale = new Vector3(sizeLimit, sizeLimit, 0);
    }
}
