/*
 * Thrown when a class that allows only one instance is constructed again, and names that class.
 */
using System;

namespace ZeroGame
{
    public class SingletonException : Exception
    {
        public SingletonException(Type singletonClass)
            : base("Cannot create more than one instance of class " + singletonClass.Name)
        { }
    }
}
