namespace Licensing {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class LicenseKeyProvider : LicenseProvider {
        private static readonly byte[] CipherKey = new byte[32];
        private static readonly byte[] CipherIV = new byte[16];

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Decrypt(string text) {
            byte[] key = (byte[])CipherKey.Clone();
            byte[] iv = (byte[])CipherIV.Clone();
            RijndaelManaged rijndael = new RijndaelManaged();
            SetCipherMode(rijndael, CipherMode.CBC);
            ICryptoTransform encryptor = (ICryptoTransform)OpenEncryptor(rijndael, key, iv);
            MemoryStream buffer = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write);
            byte[] plainBytes = (byte[])EncodeString(GetUnicodeEncoding(), text);
            WriteStreamBytes(cryptoStream, plainBytes, 0, plainBytes.Length);
            FlushCryptoBlock(cryptoStream);
            byte[] cipherBytes = (byte[])ToByteArray(buffer);
            CloseStream(buffer);
            CloseStream(cryptoStream);
            return (string)ToBase64Text(cipherBytes);
        }

        private static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode) {
            algorithm.Mode = mode;
        }

        private static object OpenEncryptor(SymmetricAlgorithm algorithm, byte[] key, byte[] iv) {
            return algorithm.CreateEncryptor(key, iv);
        }

        private static object EncodeString(Encoding encoding, string text) {
            return encoding.GetBytes(text);
        }

        private static Encoding GetUnicodeEncoding() {
            return Encoding.Unicode;
        }

        private static void WriteStreamBytes(Stream stream, byte[] buffer, int offset, int count) {
            stream.Write(buffer, offset, count);
        }

        private static void FlushCryptoBlock(CryptoStream stream) {
            stream.FlushFinalBlock();
        }

        private static object ToByteArray(MemoryStream stream) {
            return stream.ToArray();
        }

        private static void CloseStream(Stream stream) {
            stream.Close();
        }

        private static object ToBase64Text(byte[] bytes) {
            return Convert.ToBase64String(bytes);
        }
    }
}
