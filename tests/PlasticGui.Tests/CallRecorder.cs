/*
 * Builds interface proxies through DispatchProxy. Each call to a proxy is logged by method name
 * with its arguments and answered from a table keyed by method name. Tests create a proxy with
 * Create, pass it to the code under test, then read CallsTo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PlasticGui.Tests
{
    // A view interface handed in by a test: records every call and answers with the values the test set.
    public class CallRecorder : DispatchProxy
    {
        /// <summary>
        /// In call order, each entry is a method name with the very argument array the proxy
        /// received.
        /// </summary>
        public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
        /// <summary>
        /// Keyed by method name only, so overloads of one name share an answer.
        /// </summary>
        public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        public static T Create<T>(out CallRecorder recorder)
        {
            T result = Create<T, CallRecorder>();
            // DispatchProxy creates the proxy as a subclass of CallRecorder, so the proxy is its
            // own recorder.
            recorder = (CallRecorder)(object)result;
            return result;
        }

        /// <summary>
        /// Returns the argument arrays of every call to the method, oldest first, or an empty list
        /// if it was never called. So [0][2] is the third argument of the first call.
        /// </summary>
        public List<object[]> CallsTo(string method)
        {
            return Calls.FindAll(call => call.Key == method).ConvertAll(call => call.Value);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add(new KeyValuePair<string, object[]>(targetMethod.Name, args));

            foreach (ParameterInfo parameter in targetMethod.GetParameters())
            {
                // GetElementType is null for parameters not passed by reference; the && only reads
                // it when the parameter is out.
                Type outType = parameter.ParameterType.GetElementType();
                if (parameter.IsOut && outType.IsValueType)
                    args[parameter.Position] = Activator.CreateInstance(outType);
            }

            object answer;
            if (Answers.TryGetValue(targetMethod.Name, out answer))
                return answer;

            // Without an answer, value types return their default (false, 0) and void or reference
            // types return null.
            Type returnType = targetMethod.ReturnType;
            return returnType.IsValueType && returnType != typeof(void) ?
                Activator.CreateInstance(returnType) : null;
        }
    }
}
