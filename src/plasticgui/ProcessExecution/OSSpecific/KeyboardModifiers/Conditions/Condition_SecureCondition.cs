/*
 * Runs a condition's evaluator at once and appends the result under its key. If the evaluator
 * throws, the message and stack trace are logged and the key is left out of the list. One failing
 * condition therefore does not stop the others.
 */
using System;
using System.Collections.Generic;

using Codice.LogWrapper;

namespace PlasticGui.Help.Conditions
{
    internal static class SecureCondition
    {
        internal static void Add(
            string key,
            Func<object> evaluator,
            List<Condition> result)
        {
            try
            {
                object conditionValue = evaluator();
                result.Add(new Condition(key, conditionValue));
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error evaluating condition for key '{0}': {1}", key, ex.Message);
                mLog.DebugFormat("Stack trace:{0}{1}", Environment.NewLine, ex.StackTrace);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("GuiHelpConditions");
    }
}
