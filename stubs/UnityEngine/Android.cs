// Stand-in for the Android bridge (AndroidJavaClass, AndroidJavaObject): the activity that hosts the game.
// Call writes one line naming the method and its arguments and does nothing more: no ad is ever reported as
// watched. The activity's answer would reach the game as GameObject.SendMessage on "AndroidObj"; only a test sends it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>For the host: every call made on the activity, as "method(arg, …)".</summary>
        public static readonly List<string> calls = new List<string>();
        public string className { get; }

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            var line = $"{methodName}({string.Join(", ", args)})";
            calls.Add(line);
            Debug.Log("[Activity] " + line);
        }
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default; }
        public T GetStatic<T>(string fieldName) where T : class =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : null;
        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
