using System;
using System.Collections.Generic;
using System.Reflection;

namespace PlasticGui.Tests
{
    // Stands in for the window's parts (panels, dialogs, launchers) the operations talk back to: keeps every call.
    public class CallRecorder : DispatchProxy
    {
        public static T Create<T>(out CallRecorder recorder)
        {
            T result = Create<T, CallRecorder>();
            recorder = (CallRecorder)(object)result;
            return result;
        }

        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, object[]> LastArguments = new Dictionary<string, object[]>();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add(targetMethod.Name);
            LastArguments[targetMethod.Name] = args;

            if (targetMethod.ReturnType == typeof(void) || !targetMethod.ReturnType.IsValueType)
                return null;

            return Activator.CreateInstance(targetMethod.ReturnType);
        }
    }
}
