/*
 * Create returns a DispatchProxy that implements T and routes every call to Invoke; Of casts that
 * proxy back so a test can read Calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PlasticGui.Tests
{
    // A view interface whose members do nothing and answer default values; the calls are recorded.
    public class Fake<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Method names in call order, duplicates kept; arguments aren't stored.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public static T Create()
        {
            return DispatchProxy.Create<T, Fake<T>>();
        }

        public static Fake<T> Of(T proxy)
        {
            // Works only on proxies from Create, whose runtime type is Fake<T>; any other T
            // instance throws InvalidCastException.
            return (Fake<T>)(object)proxy;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add(targetMethod.Name);

            Type returnType = targetMethod.ReturnType;
            // Value-type results get a zeroed instance (false for bool, 0 for int); void and
            // reference types get null.
            return returnType.IsValueType && returnType != typeof(void) ?
                Activator.CreateInstance(returnType) : null;
        }
    }
}
