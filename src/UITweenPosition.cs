/*
 * Moves the object from its position at Play time toward tagetPosition, or toward tagetObj's
 * position when that is set, along curve. It writes anchoredPosition3D when a RectTransform exists
 * and localPosition otherwise. OnEnable clears isbegin and calls Play so each activation restarts,
 * and OnDisable snaps back so the next Play reads the original start. Update advances time,
 * unscaled by default, and applies the once, loop or pingPang rule.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

    [AddComponentMenu("FENVEVEX/公用函数/移动动画UITweenPosition")]
    public class UITweenPosition : MonoBehaviour
    {
        //播放方式
        public TweenType playType;
        //目标位置
        public Vector3 tagetPosition;
        //目标位置
        public Transform tagetObj;
        //是否播放完成后清除
        public bool finishDestroy;

        //UI用
        private RectTransform RectT;
        //initall
        private Vector3 beginposition;
        private Vector3 end_position;
        //曲线
        public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        [Range(0f, 2f)]
        public float Speed = 0.5f;

        /// <summary>
        /// When true, unscaledDeltaTime is used, so the tween keeps running while Time.timeScale is
        /// 0.
        /// </summary>
        public bool IgnoreTimeScale = true;
        //是否开始播放
        public bool isbegin;
        private float curveSpeed;
        private float timeSpeed = 0f;
        private float pingpangDirection = 1f;

        void Awake()
        {
            try
            {
                // RectT stays null on a plain Transform, which selects the localPosition branches.
                RectT = transform.GetComponent<RectTransform>();
            }
            catch
            { }
        }
        //为了实现 activeInHierarchy = false 重复执行
        void OnEnable()
        {
            // Cleared first so Play's guard does not skip the restart.
            isbegin = false;
            Play();
        }
        //停用时回到起点, 再次启用从原起点播放
        void OnDisable()
        {
            ResetToStart();
        }
        //为NGUIbutton设置坐标
        public void Setpoint(float x,float y,float z)
        {
            tagetPosition = new Vector3(x,y,z);
        }
        //为了实现 activeInHierarchy = false 重复执行
        public void Play()
        {
            if (isbegin)
                return;
            if (RectT != null)
            {
                beginposition = RectT.anchoredPosition3D;
            }
            else
            {
                beginposition = transform.localPosition;
            }

            if (tagetObj != null)
            {
                tagetPosition = tagetObj.localPosition;
            }
            end_position = tagetPosition * curve.keys[curve.length - 1].value;
            // Play has just read beginposition from the current position, so this zeros time and
            // the motion starts from wherever the object stands.
            ResetToStart();
            isbegin = true;
        }

        void Update()
        {
            //未开始播放
            if (!isbegin)
                return;

            // Checked only while playing; a moved target reshapes the rest of the path
            // immediately.
            if (tagetObj != null)
            {
                if (tagetPosition != tagetObj.localPosition)
                {
                    tagetPosition = tagetObj.localPosition;
                    end_position = tagetPosition * curve.keys[curve.length - 1].value;
                }
            }

            switch (playType)
            {
                //单次播放停止
                case TweenType.once:
                    {
                        // Start (0,0,0), target (100,0,0), Speed 0.5: after 1 second the default
                        // curve at 0.5 gives 0.5, so the position is (50,0,0). At 2 seconds it
                        // reaches the end, and play stops on the next frame.
                        if (curveSpeed != curve.keys[curve.length - 1].value)
                        {
                            if (IgnoreTimeScale)
                                timeSpeed += Time.unscaledDeltaTime;
                            else
                                timeSpeed += Time.deltaTime;
                            curveSpeed = curve.Evaluate(timeSpeed * Speed);
                            if (RectT != null)
                            {
                                RectT.anchoredPosition3D = beginposition + (tagetPosition - beginposition) * curveSpeed;
                            }
                            else
                            {
                                transform.localPosition = beginposition + (tagetPosition - beginposition) * curveSpeed;
                            }
                        }
                        else
                        {
                            // From the next frame on, Update returns early until Play is called
                            // again.
                            isbegin = false;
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
                        if (IgnoreTimeScale)
                            timeSpeed += Time.unscaledDeltaTime;
                        else
                            timeSpeed += Time.deltaTime;
                        curveSpeed = curve.Evaluate(timeSpeed * Speed);
                        if (RectT != null)
                        {
                            RectT.anchoredPosition3D = beginposition + (tagetPosition - beginposition) * curveSpeed;
                        }
                        else
                        {
                            transform.localPosition = beginposition + (tagetPosition - beginposition) * curveSpeed;
                        }
                        // Jumps back to the start and zeros time for the next round.
                        if (curveSpeed == curve.keys[curve.length - 1].value)
                        {
                            ResetToStart();
                        }
                        break;
                    }
                //乒乓播放
                case TweenType.pingPang:
                    {
                        if (IgnoreTimeScale)
                            timeSpeed += pingpangDirection*Time.unscaledDeltaTime;
                        else
                            timeSpeed +=  pingpangDirection*Time.deltaTime;
                        curveSpeed = curve.Evaluate(timeSpeed * Speed);
                        if (RectT != null)
                        {
                            RectT.anchoredPosition3D = beginposition + (tagetPosition - beginposition) * curveSpeed;
                        }
                        else
                        {
                            transform.localPosition = beginposition + (tagetPosition - beginposition) * curveSpeed;
                        }
                        // The direction flips at the curve's last and first key values; with the
                        // default curve and Speed 0.5 that happens every 2 seconds.
                        if (curveSpeed == curve.keys[curve.length - 1].value)
                        {
                            pingpangDirection = -1f;
                        }
                        else if (curveSpeed == curve.keys[0].value)
                        {
                            pingpangDirection = 1f;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Restores the start position and zeros time; pingpangDirection keeps its value.
        /// </summary>
        public void ResetToStart()
        {
            if (RectT != null)
            {
                RectT.anchoredPosition3D = beginposition;
            }
            else
            {
                transform.localPosition = beginposition;
            }
            curveSpeed = 0f;
            timeSpeed = 0f;
        }
    }
