/*
 * Fills the server field of a configuration dialog through INotify. A server already in the client
 * configuration is applied at once. Otherwise a default local server is proposed and its working
 * mode is probed on a background waiter; the result is applied only if the probe succeeded and the
 * user has not typed a server in the meantime.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.Configuration.TeamEdition
{
    public static class LoadConfiguration
    {
        public static void LoadInThreadWaiter(
            INotify notify, ConfigurationDialogUserAssistant assistant)
        {
            LoadWithConfigurationInThreadWaiter(
                notify,
                assistant,
                ParseClientConfigData.FromData(
                    GetClientConfigData.FromConfigWithGuiDefaultsIfNotExists()),
                EditionToken.IsDvcsEdition());
        }

        public static void LoadWithConfigurationInThreadWaiter(
            INotify notify, ConfigurationDialogUserAssistant assistant,
            ParseClientConfigData.Data config, bool isDvcsEdition)
        {
            // When a server is configured, its working mode and cache server come straight from
            // the parsed config and no probe runs.
            if (!string.IsNullOrEmpty(config.Server))
            {
                if (assistant != null)
                    assistant.OnServerChanged(config.Server);

                notify.SetServer(config.Server, config.WorkingMode, config.CacheServer);
                return;
            }

            // NoAuth stays the mode unless the probe sets it; DVCS editions suggest "local" and
            // the others "localhost:8087".
            SEIDWorkingMode workingMode = SEIDWorkingMode.NoAuth;
            string suggestedServer = isDvcsEdition ? "local" : "localhost:8087";
            string successMessage = isDvcsEdition ? 
                PlasticLocalization.GetString(PlasticLocalization.Name.LocalServerDetectedDvcsMode) 
                : PlasticLocalization.GetString(PlasticLocalization.Name.LocalServerDetected, suggestedServer);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                () =>
                {
                    workingMode = ServerWorkingMode.Load(suggestedServer);
                },
                () =>
                {
                    // A failed probe is dropped silently: the field stays empty and no message is
                    // shown.
                    if (waiter.Exception != null)
                        return;

                    // The probe may finish after the user has started typing, and a non-empty
                    // field is left as the user set it.
                    if (HasUserAlreadyWriteServer(notify))
                        return;

                    if (assistant != null)
                        assistant.OnServerChanged(suggestedServer);

                    notify.SetServer(suggestedServer, workingMode, config.CacheServer);
                    notify.SetServerNotificationMessage(successMessage);
                });
        }

        static bool HasUserAlreadyWriteServer(INotify notify)
        {
            return !string.IsNullOrEmpty(notify.GetServer());
        }

        public interface INotify
        {
            string GetServer();
            void SetServer(string server, SEIDWorkingMode workingMode, string cacheServer);
            void SetServerNotificationMessage(string message);
        }
    }
}
