/*
 * Each time the object is enabled, plays the Animator state named animName on layer 0, caching the
 * Animator on first use.
 */
using UnityEngine;

/// <summary>
/// 播放特效的动画
/// </summary>
public class TXAnim : MonoBehaviour {

    public string animName = string.Empty;

    Animator Anim;

    void OnEnable()
    {
        if (null == Anim)
        {
            Anim = transform.GetComponent<Animator>();
        }

        Anim.Play(animName, 0);
    }
}
