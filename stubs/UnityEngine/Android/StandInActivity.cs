// Stand-in for the device's Java activity (UnityPlayer.currentActivity): a device with nothing installed. Each
// method logs what it does; payment requests answer unpaid through UnitySendMessage to the JavaInterface object.
using System;
using System.Collections.Concurrent;

namespace UnityEngine
{
    public sealed class StandInActivity : AndroidJavaObject
    {
        public const string UnpaidMessage = "unpaid";
        public const string PaidMessage = "paid";

        // Set only by a test's own code: payment requests then answer PaidMessage instead of UnpaidMessage.
        public static bool AnswerPaid;

        // The APK path of the last InstallAPK request, or null.
        public static string LastInstallRequest;

        private static StandInActivity s_Current;
        private static MessagePump s_Pump;
        private static readonly ConcurrentQueue<string[]> s_Outbox = new ConcurrentQueue<string[]>();

        private StandInActivity() : base("com.unity3d.player.UnityPlayerActivity")
        {
        }

        // Reached from UnityPlayer.currentActivity on the main thread; also makes sure the pump that
        // delivers the activity's messages is in the scene.
        internal static StandInActivity Current
        {
            get
            {
                if (s_Pump == null)
                {
                    // Unlike the real activity lookup, the first read adds a GameObject to the
                    // scene, whose Update then delivers the queued UnitySendMessage calls.
                    s_Pump = new GameObject("UnityPlayerActivity (stand-in)").AddComponent<MessagePump>();
                }
                if (s_Current == null)
                {
                    s_Current = new StandInActivity();
                }
                return s_Current;
            }
        }

        internal override object Invoke(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "Max":
                    int a = Convert.ToInt32(args[0]);
                    int b = Convert.ToInt32(args[1]);
                    Debug.Log("Activity.Max(" + a + ", " + b + ")");
                    return Math.Max(a, b);
                case "ClickShake":
                    Debug.Log("Activity.ClickShake: this device has no vibrator");
                    return null;
                case "SetAliPayInfo":
                    Debug.Log("Activity.SetAliPayInfo: partner " + args[0] + ", seller " + args[1]);
                    return null;
                case "RequestAlixPay":
                    return Pay("RequestAlixPay", "OnAliPayResponse", args[0]);
                case "RequestUnionPay":
                    return Pay("RequestUnionPay", "OnUnionPayResponse", args[0]);
                case "RequestWeixinPay":
                    return Pay("RequestWeixinPay", "OnWeiXinPayResponse", args[0]);
                case "CheckHasInstallAPK":
                    Debug.Log("Activity.CheckHasInstallAPK: " + args[0] + " is not installed");
                    return 0;
                case "LauchApp":
                    Debug.Log("Activity.LauchApp: cannot launch " + args[0] + "/" + args[1] + ", it is not installed");
                    return null;
                case "InstallAPK":
                    LastInstallRequest = (string)args[0];
                    Debug.Log("Activity.InstallAPK: install requested for " + LastInstallRequest);
                    return null;
                case "GetDeviceInfo":
                    return "Stand-in Android device, no apps installed, screen " + Screen.width + "x" + Screen.height;
                case "PhoneCall":
                    Debug.Log("Activity.PhoneCall: cannot call " + args[0] + ", this device has no telephony");
                    return null;
            }
            return base.Invoke(methodName, args);
        }

        private static object Pay(string request, string answerMethod, object orderId)
        {
            string answer = AnswerPaid ? PaidMessage : UnpaidMessage;
            Debug.Log("Activity." + request + ": order " + orderId + ", no payment app on this device; answers " + answer);
            UnitySendMessage("JavaInterface", answerMethod, answer);
            return null;
        }

        // As the Java side's UnitySendMessage: queued, and delivered on the main thread next frame.
        private static void UnitySendMessage(string objectName, string methodName, string message)
        {
            s_Outbox.Enqueue(new string[] { objectName, methodName, message });
        }

        private sealed class MessagePump : MonoBehaviour
        {
            private void Update()
            {
                string[] m;
                while (s_Outbox.TryDequeue(out m))
                {
                    GameObject target = GameObject.Find(m[0]);
                    if (target == null)
                    {
                        Debug.Log("UnitySendMessage: object " + m[0] + " not found, " + m[1] + " dropped");
                        continue;
                    }
                    target.SendMessage(m[1], m[2]);
                }
            }
        }
    }
}
