// Stand-in for Unity's UnityEngine.Assertions.Assert: a failed assertion throws AssertionException (as Unity does
// when assertions raise exceptions), which the engine logs like any exception from game code.
using System;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions = true;
        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) => IsFalse(condition, null);
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!IsNullish(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullish(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
        private static bool IsNullish(object v) => v == null || (v is Object o && o == null);
        private static void Fail(string what, string message)
        {
            string text = "Assertion failure. " + what + (message != null ? "\n" + message : "");
            if (raiseExceptions) throw new AssertionException(text, message);
            Debug.LogError(text);
        }
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(message) { }
    }
}
