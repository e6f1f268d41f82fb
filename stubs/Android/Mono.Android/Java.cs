// Stand-in for the Android platform (Java.Lang): the base of the Java-backed objects, their classes and exceptions.
using System;

namespace Java.Lang
{
    public class Object
    {
        public Class Class => Class.FromType(GetType());
    }

    public sealed class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public static Class FromType(Type type)
        {
            // Each call gives a new Class object, so two for one type are not the same reference,
            // unlike Java, where each class has one.
            return new Class(type);
        }

        public bool IsInstance(object value)
        {
            return value != null && Type.IsInstanceOfType(value);
        }
    }

    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new Boolean();

        public static readonly Boolean False = new Boolean();

        private Boolean()
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message)
            : base(message)
        {
        }

        public Exception(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message)
            : base(message)
        {
        }

        public RuntimeException(string message, System.Exception cause)
            : base(message, cause)
        {
        }
    }
}
