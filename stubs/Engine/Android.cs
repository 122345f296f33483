// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject (the device): Call is counted per method
// name in AndroidJavaObject.CallCounts.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        /// <summary>Stand-in state: how many times each method name was called.</summary>
        public static readonly Dictionary<string, int> CallCounts = new Dictionary<string, int>();

        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            CallCounts[methodName] = CallCounts.GetValueOrDefault(methodName) + 1;
        }

        /// <summary>Nothing is held by the stand-in.</summary>
        public void Dispose() { }

        /// <summary>An AndroidJavaObject for T = AndroidJavaObject, otherwise default(T).</summary>
        public T GetStatic<T>(string fieldName)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
