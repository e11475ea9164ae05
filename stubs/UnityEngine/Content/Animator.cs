// Stand-in for UnityEngine's Animator: parameters come from the serialized list parameterNames (a prefab field); keeps values and the played state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public class Animator : Behaviour
    {
        // "name" or "name:Bool|Int|Float|Trigger" (Bool when no type is given).
        [SerializeField] private string[] parameterNames = new string[0];
        private Dictionary<string, object> m_Values;
        private string m_State;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                AnimatorControllerParameter[] result = new AnimatorControllerParameter[parameterNames.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    string[] parts = parameterNames[i].Split(':');
                    result[i] = new AnimatorControllerParameter();
                    result[i].name = parts[0].Trim();
                    result[i].type = parts.Length > 1
                        ? (AnimatorControllerParameterType)Enum.Parse(typeof(AnimatorControllerParameterType), parts[1].Trim(), true)
                        : AnimatorControllerParameterType.Bool;
                }
                return result;
            }
        }

        public void SetBool(string name, bool value)
        {
            SetValue(name, value);
        }

        public void SetInteger(string name, int value)
        {
            SetValue(name, value);
        }

        public void SetTrigger(string name)
        {
            // The trigger stays true until set again, since no transition here consumes it as
            // Unity's state machine does.
            SetValue(name, true);
        }

        public bool GetBool(string name)
        {
            object value;
            return Values().TryGetValue(name, out value) && value is bool && (bool)value;
        }

        public int GetInteger(string name)
        {
            object value;
            return Values().TryGetValue(name, out value) && value is int ? (int)value : 0;
        }

        public void Play(string stateName, int layer = -1)
        {
            // Only records and logs the state name; no state runs and the layer is ignored, unlike
            // Unity's Animator.
            m_State = stateName;
            Debug.Log("Animator " + gameObject.name + " plays state " + m_State);
        }

        private Dictionary<string, object> Values()
        {
            if (m_Values == null)
            {
                m_Values = new Dictionary<string, object>();
            }
            return m_Values;
        }

        private void SetValue(string name, object value)
        {
            foreach (AnimatorControllerParameter parameter in parameters)
            {
                if (parameter.name == name)
                {
                    Values()[name] = value;
                    return;
                }
            }
            Debug.LogWarning("Parameter '" + name + "' does not exist.");
        }
    }
}
