namespace Licensing {
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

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
    }
}
