/*
 * Moves the object's localPosition from where it was at Awake toward a target. basecurve gives the
 * progress along the straight line, and curve1, curve2 and curve3 add x, y and z offsets scaled by
 * dis. Enabling starts a coroutine that waits dela seconds before Update begins moving. Update
 * first copies any change in tagetObj's position, then advances scaled time and applies the once,
 * loop or pingPang rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

    [AddComponentMenu("FENVEVEX/公用函数/曲线运动动画UITweenCurvesPosition")]
    public class UITweenCurvesPosition : MonoBehaviour
    {
        //播放方式
        public TweenType playType;
        //目标位置
        public Vector3 tagetPosition;
        //目标位置
        public Transform tagetObj;
        //曲线
        public AnimationCurve basecurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        /// <summary>
        /// The offset curves are zero at both keys by default, so they add nothing until edited.
        /// </summary>
        public AnimationCurve curve1 = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
        public AnimationCurve curve2 = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
        public AnimationCurve curve3 = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
        /// <summary>
        /// Elapsed time is multiplied by Speed before the curves are read; with a curve ending at
        /// time 1, Speed 0.5 takes 2 seconds.
        /// </summary>
        [Range(0f, 2f)]public float Speed = 0.5f;
        //initall
        private Vector3 beginposition;
        private Vector3 end_position;
        private bool isbegin = false;
        private float curveSpeed;
        private float curveSpeed1;
        private float curveSpeed2;
        private float curveSpeed3;
        private float timeSpeed = 0f;
        private float pingpangDirection = 1f;
        /// <summary>
        /// Five times the start-to-target distance: start (0,0,0) and target (3,4,0) give 25, so a
        /// curve1 value of 0.2 shifts x by 5 units.
        /// </summary>
        private float dis;
        /// <summary>
        /// Delay in seconds; its absolute value is used, so -1 waits one second.
        /// </summary>
        public float dela;
        public bool  finishDestroy;
        
         void Awake()
        {
            // Captured only here, so re-enabling the object does not move the start point.
            beginposition = transform.localPosition;
            if (tagetObj!=null)
            {
                tagetPosition = tagetObj.localPosition;
            }
            end_position = tagetPosition * basecurve.keys[basecurve.length - 1].value;
            dis = Vector3.Distance(tagetPosition, beginposition) * 5f;
        }

        void OnEnable()
        {
            try
            {
                // Each enable starts a new wait, but isbegin is never cleared in this class, so a
                // re-enabled object moves again at once.
                StartCoroutine("DoAction");
            }
            catch
            { }
        }

        IEnumerator DoAction()
        {
            yield return new WaitForSeconds(Mathf.Abs(dela));
            isbegin = true;
        }


        void Update()
        {
            if (tagetObj != null)
            {
                // Runs before the isbegin check, so the target is followed during the delay too.
                if (tagetPosition != tagetObj.localPosition)
                {
                    tagetPosition = tagetObj.localPosition;
                    end_position = tagetPosition * basecurve.keys[basecurve.length - 1].value;
                    dis = Vector3.Distance(tagetPosition, beginposition) * 5f;
                }
            }
            //未开始播放
            if (!isbegin)
                return;

            switch (playType)
            {
                //单次播放停止
                case TweenType.once:
                    {
                        // Stops once basecurve returns exactly its last key's value, which a
                        // clamping curve does when time times Speed passes that key's time.
                        if (curveSpeed != basecurve.keys[basecurve.length - 1].value)
                        {
                            timeSpeed += Time.deltaTime;
                            curveSpeed = basecurve.Evaluate(timeSpeed * Speed);
                            curveSpeed1 = curve1.Evaluate(timeSpeed * Speed);
                            curveSpeed2 = curve2.Evaluate(timeSpeed * Speed);
                            curveSpeed3 = curve3.Evaluate(timeSpeed * Speed);
                            transform.localPosition = beginposition + (tagetPosition - beginposition) * curveSpeed
                            + new Vector3(curveSpeed1, curveSpeed2,curveSpeed3) * dis;
                        }
                        else
                        {
                            if (finishDestroy)
                            {
                                Destroy(gameObject);
                            }
                        }
                        break;
                    }
                //循环播放
                case TweenType.loop:
                    {  
                            timeSpeed += Time.deltaTime;
                            curveSpeed = basecurve.Evaluate(timeSpeed * Speed);
                            curveSpeed1 = curve1.Evaluate(timeSpeed * Speed);
                            curveSpeed2 = curve2.Evaluate(timeSpeed * Speed);
                            curveSpeed3 = curve3.Evaluate(timeSpeed * Speed);
                            transform.localPosition = beginposition + (tagetPosition - beginposition) * curveSpeed
                             + new Vector3(curveSpeed1, curveSpeed2, curveSpeed3) * dis;
                            // Snaps back to the start and zeros time when the end value is
                            // reached.
                            if (curveSpeed == basecurve.keys[basecurve.length - 1].value)
                            {
                                ResetToStart();
                            }
                        }
                        break;
                    //乒乓播放
                    case TweenType.pingPang:
                        {
                            // Time runs backwards while the direction is -1. With the default
                            // curve and Speed 0.5, the object reaches the target after 2 seconds
                            // and returns over the next 2.
                            timeSpeed += pingpangDirection* Time.deltaTime;
                            curveSpeed = basecurve.Evaluate(timeSpeed * Speed);
                            curveSpeed1 = curve1.Evaluate(timeSpeed * Speed);
                            curveSpeed2 = curve2.Evaluate(timeSpeed * Speed);
                            curveSpeed3 = curve3.Evaluate(timeSpeed * Speed);
                            transform.localPosition = beginposition
                            + (tagetPosition - beginposition) * curveSpeed
                              + new Vector3(curveSpeed1, curveSpeed2, curveSpeed3)* dis;
                            if (curveSpeed == basecurve.keys[basecurve.length - 1].value)
                            {
                                pingpangDirection = -1f;
                            }
                            else if (curveSpeed == basecurve.keys[0].value)
                            {
                                pingpangDirection = 1f;
                            }
                        }
                        break;
            }
        }
        /// <summary>
        /// Puts the object at its Awake position and zeros time; pingpangDirection keeps its value.
        /// </summary>
        public void ResetToStart()
        {
                transform.localPosition = beginposition;
            curveSpeed = 0f;
            timeSpeed = 0f;
        }
    }
