/*
 * Encrypts a string's UTF-16 bytes with Rijndael in CBC mode under a shared static key and IV, and
 * returns the ciphertext as Base64.
 */
namespace Licensing {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class LicenseKeyProvider : LicenseProvider {
        /// <summary>
        /// 32 bytes gives a 256-bit key, and the 16-byte IV matches Rijndael's default block size.
        /// </summary>
        private static readonly byte[] CipherKey = new byte[32];
        private static readonly byte[] CipherIV = new byte[16];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Decrypt(string text) {
            // Cloning hands the transform copies and leaves the shared arrays untouched.
            byte[] key = (byte[])CipherKey.Clone();
            byte[] iv = (byte[])CipherIV.Clone();
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = CipherMode.CBC;
            ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
            MemoryStream buffer = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write);
            byte[] plainBytes = Encoding.Unicode.GetBytes(text);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // Pads and writes the last block; without this the tail of the ciphertext would be
            // lost.
            cryptoStream.FlushFinalBlock();
            byte[] cipherBytes = buffer.ToArray();
            buffer.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherBytes);
        }
    }
}
