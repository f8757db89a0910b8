using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OutlookSyncback.Core.Helper
{
    /// <summary>
    /// Encrypts backup files with AES under the program's own key; no password is asked for. Each
    /// encrypted file begins with its own IV.
    /// </summary>
    internal static class CryptoManager
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("OutlookSyncback backup encryption"));

        /// <summary>
        /// Writes an encrypted copy of source to destination.
        /// </summary>
        public static void CopyFile(string source, string destination)
        {
            CopyFile(source, destination, false);
        }

        /// <summary>
        /// Writes an encrypted copy of source to destination, or with decrypt set the decrypted copy.
        /// </summary>
        public static void CopyFile(string source, string destination, bool decrypt)
        {
            using (Aes aes = Aes.Create())
            using (FileStream input = File.OpenRead(source))
            using (FileStream output = File.Create(destination))
            {
                aes.Key = Key;
                if (decrypt)
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    input.Read(iv, 0, iv.Length);
                    aes.IV = iv;
                    using (var decrypted = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        decrypted.CopyTo(output);
                    }
                }
                else
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var encrypted = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        input.CopyTo(encrypted);
                    }
                }
            }
        }
    }
}
