// Stand-in for GravatarImagesProvider of the product (CodiceApp.Gravatar): instead of the Gravatar service it
// reads the avatar from the "avatars" folder of the configuration folder, named after the hash of the trimmed,
// lower-case e-mail (<hash>.png); nothing is downloaded.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using Codice.Utils;

namespace CodiceApp.Gravatar
{
    public static class GravatarImagesProvider
    {
        public class Result
        {
            public readonly string Email;
            public readonly byte[] Image;

            internal Result(string email, byte[] image)
            {
                Email = email;
                Image = image;
            }
        }

        public static Result DownloadGravatar(string email, int size, HashAlgorithmType algorithmType)
        {
            byte[] normalized = Encoding.UTF8.GetBytes((email ?? string.Empty).Trim().ToLowerInvariant());
            byte[] hash = algorithmType == HashAlgorithmType.Sha256 ?
                SHA256.HashData(normalized) : MD5.HashData(normalized);

            string file = Path.Combine(
                UserConfigFolder.GetFolder(), "avatars", Convert.ToHexString(hash).ToLowerInvariant() + ".png");

            return new Result(email, File.Exists(file) ? File.ReadAllBytes(file) : null);
        }
    }
}
