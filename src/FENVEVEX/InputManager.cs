/*
 * Reads controller input through a remappable mapping kept in a JoyStickAxis. Buttons are looked
 * up by name in AxisDic, which gives a KeyCode name that is parsed on every query. Axes are read
 * straight from Unity input axes named by the JoyStickAxis constants and multiplied by the sign of
 * a per-axis invert value. Init must run before any other member is used, because JSA stays null
 * until Load fills it from saved data or defaults. The setters only change the mapping in memory,
 * and Save writes it back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace FENVEVEX
{
    public class InputManager : MonoBehaviour
    {
        /// <summary>
        /// Shared instance set by Init; every caller reads input through it.
        /// </summary>
        public static InputManager InputM;

        /// <summary>
        /// Holds both the button map and the invert values; Load replaces it.
        /// </summary>
        public JoyStickAxis JSA;


        public static void Init()
        {
            InputM = new InputManager();
            InputM.Load();
        }
        /// <summary>
        /// 左右(L)
        /// </summary>
        /// <returns></returns>
        public float GetHorizontalL()
        {
            float value = 0;
            // Only the sign of the invert value counts: Mathf.Sign gives -1 for negatives and 1
            // for zero or positives, so Invert_H_L = -0.5 turns an axis reading of 0.8 into -0.8,
            // while 0 leaves it unchanged. The axis is read by its constant name, and the H_L
            // entry in AxisDic is not used.
            value = Mathf.Sign(JSA.Invert_H_L) * Input.GetAxis(JoyStickAxis.H_L);
            return value;

        }
        /// <summary>
        /// 前后(L)
        /// </summary>
        /// <returns></returns>
        public float GetVerticalL()
        {
            float value = 0;
            value = Mathf.Sign(JSA.Invert_V_L) * Input.GetAxis(JoyStickAxis.V_L);
            return value;

        }
        /// <summary>
        /// 左右(R)
        /// </summary>
        /// <returns></returns>
        public float GetHorizontalR()
        {
            float value = 0;
            value = Mathf.Sign(JSA.Invert_H_R) * Input.GetAxis(JoyStickAxis.H_R);
            return value;

        }
        /// <summary>
        /// 前后(R)
        /// </summary>
        /// <returns></returns>
        public float GetVerticalR()
        {
            float value = 0;
            value = Mathf.Sign(JSA.Invert_V_R) * Input.GetAxis(JoyStickAxis.V_R);
            return value;

        }
        /// <summary>
        /// 左右(d)
        /// </summary>
        /// <returns></returns>
        public float GetHorizontalD()
        {
            float value = 0;
            value = Mathf.Sign(JSA.Invert_H_D) * Input.GetAxis(JoyStickAxis.H_D);
            return value;

        }
        /// <summary>
        /// 前后(d)
        /// </summary>
        /// <returns></returns>
        public float GetVerticalD()
        {
            float value = 0;
            value = Mathf.Sign(JSA.Invert_V_D) * Input.GetAxis(JoyStickAxis.V_D);
            return value;

        }

        #region 方向键方向取反调用方法
        /// <summary>
        /// 方向键左右取反(L)
        /// </summary>
        /// <param name="value"></param>
        public void SetHLInvert(float value)
        {
            // Any negative value inverts the axis and any zero or positive value restores it; the
            // amount itself is ignored by the getters. The change is kept only after Save.
            JSA.Invert_H_L = value;
        }

        /// <summary>
        /// 方向键前后取反(L)
        /// </summary>
        /// <param name="value"></param>
        public void SetVLInvert(float value)
        {
            JSA.Invert_V_L = value;
        }

        /// <summary>
        /// 方向键左右取反(R)
        /// </summary>
        /// <param name="value"></param>
        public void SetHRInvert(float value)
        {
            JSA.Invert_H_R = value;
        }

        /// <summary>
        /// 方向键前后取反(R)
        /// </summary>
        /// <param name="value"></param>
        public void SetVRInvert(float value)
        {
            JSA.Invert_V_R = value;
        }

        /// <summary>
        /// 方向键左右取反(D)
        /// </summary>
        /// <param name="value"></param>
        public void SetHDInvert(float value)
        {
            JSA.Invert_H_D = value;
        }

        /// <summary>
        /// 方向键前后取反(D)
        /// </summary>
        /// <param name="value"></param>
        public void SetVDInvert(float value)
        {
            JSA.Invert_V_D = value;
        }

        #endregion


        #region 按键当前调用方法
        /// <summary>
        /// 按键
        /// </summary>
        /// <param name="keycode">键值</param>
        /// <returns></returns>
        public bool GetButton(string keycode)
        {
            // The mapped name is parsed into a KeyCode on each call. A name missing from AxisDic
            // throws KeyNotFoundException, and an empty or unknown KeyCode name throws from
            // Enum.Parse; the axis entries such as H_L hold empty strings, so passing them here
            // throws.
            if (Input.GetKey((KeyCode)Enum.Parse(typeof(KeyCode), JSA.AxisDic[keycode])))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 当按键被按下时返回true，每次只返回一次true值
        /// </summary>
        /// <param name="keycode"></param>
        /// <returns></returns>
        public bool GetButtonDown(string keycode)
        {
            // Input.GetKeyDown is true only in the frame the key goes down.
            if (Input.GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), JSA.AxisDic[keycode])))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 当按键弹起时返回true，每次只返回一次true值直到下次执行
        /// </summary>
        /// <param name="keycode"></param>
        /// <returns></returns>
        public bool GetButtonUp(string keycode)
        {
            // Input.GetKeyUp is true only in the frame the key is released.
            if (Input.GetKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), JSA.AxisDic[keycode])))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Only names already in the map are remapped, and unknown names are ignored. The value is
        /// not checked, so an invalid KeyCode name fails later, when a button query parses it.
        /// </summary>
        public void SetButtonKeycode(string keycode, string value)
        {
            if (JSA.AxisDic.ContainsKey(keycode))
            {
                JSA.AxisDic[keycode] = value;
            }
        }



        public void Save()
        {
            string dataPath = MethodLibrary.ApplicationPath();
            // Writes the whole JSA, both the mapping and the invert values, to the InputData
            // folder under the application path.
            MethodLibrary.SaveData(JSA, dataPath + "/InputData/", "InputData");
        }

        public void Load()
        {
            string dataPath = MethodLibrary.ApplicationPath();
            // The as cast yields null if the loaded object is not a JoyStickAxis, and the null
            // check below then builds a fresh one.
            JSA = MethodLibrary.LoadData(dataPath + "/InputData/", "InputData") as JoyStickAxis;

            if (JSA == null)
            {
                JSA = new JoyStickAxis();
            }



            // Defaults are filled only when the map is empty. A saved map with even one entry is
            // kept as it is, so names missing from it stay missing. The defaults map A through
            // SELECT to Joystick1Button0 through Joystick1Button9 in order.
            if (JSA.AxisDic.Count < 1)
            {
                JSA.AxisDic.Add(JoyStickAxis.A, KeyCode.Joystick1Button0.ToString());
                JSA.AxisDic.Add(JoyStickAxis.B, KeyCode.Joystick1Button1.ToString());
                JSA.AxisDic.Add(JoyStickAxis.X, KeyCode.Joystick1Button2.ToString());
                JSA.AxisDic.Add(JoyStickAxis.Y, KeyCode.Joystick1Button3.ToString());

                JSA.AxisDic.Add(JoyStickAxis.LT, KeyCode.Joystick1Button4.ToString());
                JSA.AxisDic.Add(JoyStickAxis.RT, KeyCode.Joystick1Button5.ToString());
                JSA.AxisDic.Add(JoyStickAxis.LB, KeyCode.Joystick1Button6.ToString());
                JSA.AxisDic.Add(JoyStickAxis.RB, KeyCode.Joystick1Button7.ToString());

                JSA.AxisDic.Add(JoyStickAxis.START, KeyCode.Joystick1Button8.ToString());
                JSA.AxisDic.Add(JoyStickAxis.SELECT, KeyCode.Joystick1Button9.ToString());

                // Axis names get empty values, because the axis getters read Unity axes by name
                // and never use these entries.
                JSA.AxisDic.Add(JoyStickAxis.H_L, string.Empty);
                JSA.AxisDic.Add(JoyStickAxis.V_L, string.Empty);
                JSA.AxisDic.Add(JoyStickAxis.H_R, string.Empty);
                JSA.AxisDic.Add(JoyStickAxis.V_R, string.Empty);
                JSA.AxisDic.Add(JoyStickAxis.H_D, string.Empty);
                JSA.AxisDic.Add(JoyStickAxis.V_D, string.Empty);

                Debug.Log("初始化字典");
            }

            Debug.Log("JoyStick:数据加载完成！Length=" + JSA.AxisDic.Count);
        }
    }


    /// <summary>
    /// Serializable holder for the mapping and the invert values. Its constants are the AxisDic
    /// keys, and the axis constants are also the Unity input axis names.
    /// </summary>
    [System.Serializable]
    public class JoyStickAxis
    {
        public const string A = "A";
        public const string B = "B";
        public const string X = "X";
        public const string Y = "Y";

        public const string LT = "LT";
        public const string RT = "RT";
        public const string LB = "LB";
        public const string RB = "RB";

        public const string START = "START";
        public const string SELECT = "SELECT";

        public const string H_L = "H_L";
        public const string V_L = "V_L";
        public const string H_R = "H_R";
        public const string V_R = "V_R";
        public const string H_D = "H_D";
        public const string V_D = "V_D";


        /// <summary>
        /// Logical button name mapped to a KeyCode name string.
        /// </summary>
        public Dictionary<string, string> AxisDic = new Dictionary<string, string>();

        /// <summary>
        /// 左右取反(L)
        /// </summary>
        public float Invert_H_L = 1;

        /// <summary>
        ///  前后取反(L)
        /// </summary>
        public float Invert_V_L = 1;

        /// <summary>
        /// 左右取反(R)
        /// </summary>
        public float Invert_H_R = 1;

        /// <summary>
        /// 前后取反(R)
        /// </summary>
        public float Invert_V_R = 1;

        /// <summary>
        /// 左右取反(D)
        /// </summary>
        public float Invert_H_D = 1;

        /// <summary>
        /// 前后取反(D)
        /// </summary>
        public float Invert_V_D = 1;
    }
}
