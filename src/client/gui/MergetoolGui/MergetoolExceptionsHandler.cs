/*
 * Logs and shows exceptions for the merge tool and records each one in a shared list. Callers can
 * poll that list with HasExceptions or drain it with GetThrownExceptionsAndClear. Every access to
 * the list goes through mSyncLock, so threads can report and read at the same time.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.LogWrapper;

namespace MergetoolGui
{
    public static class MergetoolExceptionsHandler
    {
        /// <summary>
        /// Copy and clear happen under one lock, so an exception registered meanwhile lands in
        /// either this result or the next one.
        /// </summary>
        public static Exception[] GetThrownExceptionsAndClear()
        {
            lock (mSyncLock)
            {
                Exception[] result = mExceptionsThrown.ToArray();

                mExceptionsThrown.Clear();

                return result;
            }
        }

        public static bool HasExceptions()
        {
            lock (mSyncLock)
            {
                return mExceptionsThrown.Count > 0;
            }
        }

        public static void HandleException(string invoker, Exception ex)
        {
            LogException(invoker, ex);
            // The outer exception is logged, but the inner one is shown when present; both end up
            // in the list.
            DisplayException(ex.InnerException != null ?
                ex.InnerException : ex);
        }

        public static void LogException(string invoker, Exception ex)
        {
            RegisterAsExceptionThrown(ex);

            mLog.ErrorFormat("[{0}] Unexpected error: {1}", invoker, ex.Message);
            mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);

            if (ex.InnerException == null)
                return;

            mLog.DebugFormat("Inner exception. Error message: {0}",
                ex.InnerException.Message);
            mLog.DebugFormat("Inner exception. Stack trace: {0}",
                ex.InnerException.StackTrace);
        }

        public static void DisplayException(Exception ex)
        {
            RegisterAsExceptionThrown(ex);

            try
            {
                // A failure while showing the dialog is swallowed, so calling this from a catch
                // block cannot throw again; the exception has already been registered above.
                GuiMessage.ShowError(GetExceptionMessage(ex));
            }
            catch (Exception)
            {
                // Safety net...
                // .NET defines a ton of unexpected exceptions (for instance ArgumentOutOfRange,
                // on a perfectly valid point inside the screen...). Don't spoil DisplayException (which
                // is called from the catch) by throwing a new unexpected exception
            }
        }

        static void RegisterAsExceptionThrown(Exception ex)
        {
            lock (mSyncLock)
            {
                // Registering the same exception twice, as HandleException followed by
                // DisplayException can do, adds it only once. Exception does not override Equals,
                // so this match is by reference.
                if (mExceptionsThrown.Contains(ex))
                    return;

                mExceptionsThrown.Add(ex);
            }
        }

        static string GetExceptionMessage(Exception exception)
        {
            // A NullReferenceException is shown with a localized generic message instead of its
            // own text.
            if (exception is NullReferenceException)
            {
                return MergetoolLocalization.GetString(MergetoolLocalization.Name.NullReferenceExceptionMessage);
            }

            return exception.Message;
        }

        static readonly ILog mLog = LogManager.GetLogger("ExceptionHandler");

        static readonly object mSyncLock = new object();
        static readonly List<Exception> mExceptionsThrown = new List<Exception>();
    }
}
