// Stand-in for ExceptionsHandler of the client core (Codice.Client.Common.Threading): logs an exception and shows it through GuiMessage.
using System;

using Codice.LogWrapper;

namespace Codice.Client.Common.Threading
{
    public static class ExceptionsHandler
    {
        public static void DisplayException(Exception ex)
        {
            LogException("ExceptionsHandler", ex);
            GuiMessage.ShowError(GetCorrectExceptionMessage(ex));
        }

        public static void DisplayException(GuiMessage.IGuiMessage guiMessage, Exception ex)
        {
            LogException("ExceptionsHandler", ex);
            guiMessage.ShowError(GetCorrectExceptionMessage(ex));
        }

        public static void LogException(string origin, Exception ex)
        {
            mLog.ErrorFormat("{0}: {1}", origin, ex.Message);
            mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
        }

        public static string GetCorrectExceptionMessage(Exception ex)
        {
            while (ex is AggregateException && ex.InnerException != null)
                ex = ex.InnerException;

            return ex.Message;
        }

        // A server older than the new code review refuses its calls asking to be upgraded.
        public static bool IsUpgradeServerForNewCodeReviewError(Exception ex)
        {
            return GetCorrectExceptionMessage(ex).IndexOf(
                "upgrade the server", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool IsNewCodeReviewVersionIncompatibility(Exception ex)
        {
            return IsUpgradeServerForNewCodeReviewError(ex);
        }

        public static void HandleError(string message)
        {
            mLog.Error(message);
            GuiMessage.ShowError(message);
        }

        static readonly ILog mLog = LogManager.GetLogger("ExceptionsHandler");
    }
}
