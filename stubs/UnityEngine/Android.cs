// Stand-in for Unity's AndroidJavaObject / AndroidJavaClass. The stand-in runs as a Linux player, where Unity has
// no Java VM either: creating an AndroidJavaClass throws, as it does in Unity off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected AndroidJavaObject() { }
        public T Call<T>(string methodName, params object[] args) => throw NotHere();
        public T GetStatic<T>(string fieldName) => throw NotHere();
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
