/*
 * Three components that act when their object is activated. AnimPlay restarts its listed particle
 * systems, animations and audio sources each time it is enabled. DestroyYield starts a countdown
 * on enable, then after timer seconds either deactivates or destroys its object; disabling cancels
 * the countdown, so re-enabling starts it again from zero. DestroyYieldGC does the same, but only
 * when its Enable and Disable methods are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 动画特效激活播放
/// </summary>
[AddComponentMenu("FENVEVEX/公用函数/动画特效激活播放 AnimPlay")]
public class AnimPlay : MonoBehaviour
{
    public ParticleSystem[] particals;
    public Animation[] animations;
    public AudioSource[] audios;

    void OnEnable()
    {
        // Null slots are skipped; Play(true) also starts the child particle systems.
        for (int i = 0; i < particals.Length; i++)
        {
            if (particals[i] != null)
                particals[i].Play(true);
        }

        for (int i = 0; i < animations.Length; i++)
        {
            if (animations[i] != null)
                animations[i].Play();
        }

        for (int i = 0; i < audios.Length; i++)
        {
            if (audios[i] != null)
                audios[i].Play();
        }
    }
}

/// <summary>
/// 延迟销毁
/// </summary>
[AddComponentMenu("FENVEVEX/公用函数/延迟销毁 DestroyYield")]
public class DestroyYield : MonoBehaviour
{
    public bool hide = false;
    public float timer = 1;

    void OnEnable()
    {
        // Started by name so that StopCoroutine with the same name in OnDisable can cancel it.
        StartCoroutine("yieldDo");
    }

    void OnDisable()
    {
        StopCoroutine("yieldDo");
    }

    IEnumerator yieldDo()
    {
        yield return new WaitForSeconds(timer);
        if (hide)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

}

/// <summary>
/// 延迟销毁（有代码控制）
/// </summary>
public class DestroyYieldGC : MonoBehaviour
{
    public float timer = 0;
    public bool hide = false;
    void OnEnable()
    {


    }

    void OnDisable()
    {

    }

    public void Enable()
    {
        // Each call starts a new countdown, and Disable cancels it by the same name.
        StartCoroutine("yieldDo");
    }

    public void Disable()
    {
        StopCoroutine("yieldDo");
    }


    IEnumerator yieldDo()
    {
        yield return new WaitForSeconds(timer);
        if (hide)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

}
