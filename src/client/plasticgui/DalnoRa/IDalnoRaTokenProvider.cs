/*
 * Contract that runs a caller's action with a service token string.
 */
using System;

namespace PlasticGui.DalnoRa
{
    public interface IDalnoRaTokenProvider
    {
        void ExecuteForServiceToken(Action<string> action);
    }
}
