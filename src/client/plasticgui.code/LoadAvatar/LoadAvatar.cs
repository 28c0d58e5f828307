/*
 * Downloads a Gravatar image for an email on a background thread, through a thread waiter. When
 * the download finishes, the after-operation either logs the exception and stops, or passes the
 * email, the downloaded result and the caller's avatarLoadedAction to the afterDownload callback.
 * The short overload passes a size of -1 through unchanged.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using CodiceApp.Gravatar;
using Codice.Utils;

namespace PlasticGui
{
    public static class LoadAvatar
    {
        public delegate void AfterDownload(string email, GravatarImagesProvider.Result rawGravatar, System.Action avatarLoadedAction);

        public static void ForEmail(string email, System.Action avatarLoadedAction, AfterDownload afterDownload)
        {
            ForEmail(email, -1, avatarLoadedAction, afterDownload);
        }

        public static void ForEmail(string email, int size, System.Action avatarLoadedAction, AfterDownload afterDownload)
        {
            // SHA-256 is used when the client is configured for FIPS compliance, MD5 otherwise.
            HashAlgorithmType algorithmType = ClientConfig.IsFIPSCompliant() ? HashAlgorithmType.Sha256 : HashAlgorithmType.Md5;
            GravatarImagesProvider.Result result = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOp*/ delegate
                {
                    result = GravatarImagesProvider.DownloadGravatar(email, size, algorithmType);
                },
                /*afterOp*/ delegate
                {
                    // On failure afterDownload is never called, so avatarLoadedAction does not run
                    // either.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.LogException("LoadAvatar", waiter.Exception);
                        return;
                    }

                    afterDownload(email, result, avatarLoadedAction);
                });
        }
    }
}
