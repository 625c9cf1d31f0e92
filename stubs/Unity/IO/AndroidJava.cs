// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject (the phone's Java side): logs each call,
// answers defaults or what was set; every "pay" call answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Stand-in only: what the Java side answers.</summary>
    public static class AndroidJava
    {
        static readonly Dictionary<string, string> answers = new Dictionary<string, string>();
        static int generation;

        static AndroidJava()
        {
            Engine.ResetHooks += () => { answers.Clear(); generation++; };
        }

        /// <summary>Sets what typed calls of className.method answer (host command `java`, tests).</summary>
        public static void SetAnswer(string className, string method, string value)
        {
            answers[className + "." + method] = value;
        }

        internal static void Log(string call, object[] args)
        {
            Console.WriteLine("[java] " + call + "(" +
                string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
        }

        internal static T Invoke<T>(string cls, string method, object[] args)
        {
            Log(cls + "." + method, args);
            // Any method named pay, in any letter case, makes the stub send OnPayResult with "1"
            // to TJSDK on a later frame. It never reports a real payment.
            if (string.Equals(method, "pay", StringComparison.OrdinalIgnoreCase)) PayLater();
            return Answer<T>(cls, method);
        }

        internal static T Answer<T>(string cls, string member)
        {
            string value;
            if (!answers.TryGetValue(cls + "." + member, out value) || value == null) return default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        // The phone answers on the next frame: OnPayResult to the GameObject "TJSDK".
        static void PayLater()
        {
            int frame = Time.frameCount, gen = generation;
            Action hook = null;
            hook = () =>
            {
                if (gen == generation && Time.frameCount <= frame) return;
                Engine.FrameHooks -= hook;
                if (gen != generation) return;
                GameObject go = GameObject.Find("TJSDK");
                if (go != null) go.SendMessage("OnPayResult", "1"); // "1": failed
            };
            Engine.FrameHooks += hook;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (!(this is AndroidJavaClass)) AndroidJava.Log("new " + className, args);
        }

        public void Call(string methodName, params object[] args) { AndroidJava.Invoke<object>(className, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidJava.Invoke<object>(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidJava.Invoke<T>(className, methodName, args); }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("[java] " + className + "." + fieldName);
            // Asking for an AndroidJavaObject field gives a new AndroidJavaClass named after the
            // field, where Unity returns the Java object held in it.
            if (typeof(T) != typeof(AndroidJavaObject)) return AndroidJava.Answer<T>(className, fieldName);
            // A Java object held in a static field (e.g. currentActivity), named after the field.
            AndroidJavaClass field = new AndroidJavaClass(fieldName);
            return (T)(object)field;
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
