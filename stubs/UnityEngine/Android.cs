// Stand-in for Unity's AndroidJavaObject / AndroidJavaClass. The stand-in runs as a Linux player, where Unity has
// no Java VM either: creating one throws, as it does in Unity off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new UnityException("AndroidJavaObject is only available on Android (class " + className + ")");
        }
        protected AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) => throw NotHere();
        public T Call<T>(string methodName, params object[] args) => throw NotHere();
        public void CallStatic(string methodName, params object[] args) => throw NotHere();
        public T CallStatic<T>(string methodName, params object[] args) => throw NotHere();
        public T Get<T>(string fieldName) => throw NotHere();
        public T GetStatic<T>(string fieldName) => throw NotHere();
        public void Dispose() { }
        private static Exception NotHere() => new UnityException("Java calls are only available on Android");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new UnityException("AndroidJavaClass is only available on Android (class " + className + ")");
        }
    }
}
