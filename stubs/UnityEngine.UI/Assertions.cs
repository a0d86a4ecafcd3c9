// Stand-in for UnityEngine.Assertions.Assert (Unity engine): a failed assertion is logged as an error, or thrown when raiseExceptions is set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : message + "\n" + userMessage)
        {
        }
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string message, string userMessage)
        {
            AssertionException e = new AssertionException(message, userMessage);
            if (raiseExceptions)
            {
                throw e;
            }
            Debug.LogError("Assertion failed: " + e.Message);
        }

        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) { Fail("Value was False", message); } }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) { Fail("Value was True", message); } }

        public static void IsNull(object value) { IsNull(value, null); }
        public static void IsNull(object value, string message)
        {
            bool isNull = value == null || (value is Object o && o == null);
            if (!isNull) { Fail("Value was not Null", message); }
        }

        public static void IsNotNull(object value) { IsNotNull(value, null); }
        public static void IsNotNull(object value, string message)
        {
            bool isNull = value == null || (value is Object o && o == null);
            if (isNull) { Fail("Value was Null", message); }
        }

        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(actual, expected))
            {
                Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(actual, expected))
            {
                Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
            }
        }
    }
}
