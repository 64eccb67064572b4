/*
 * Exercises LicenseKeyProvider through LicenseManager and through reflection on its private nested
 * classes. Blob builds licence-file bytes, Parse hands them to BlockVerifier.TryParse, and Field
 * reads the resulting values by name. The GetLicense test writes, then deletes, a .lic file beside
 * the test assembly. The other tests mark an expired file through ExpiryHandler, check that
 * ComputeLicenseKey is repeatable, and check that Decrypt returns a ciphertext of its input.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Licensing.Tests {
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class GuardedComponent {
    }

    // Licence files are keyed by the stand-in lookup's ids: 14930 is the flag value ParseFlag takes
    // as true, 13648 the expired flag, 13384 time-limited and 13680 the expiry date. Every file
    // here is expired or past its date, so none is one that GetLicense would grant.
    public class LicensingTests {
        /// <summary>
        /// Reaches the internal and private fields and methods of the nested classes.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // The header's length, a header, then the body's key|value pairs as UTF-16.
        private static byte[] Blob(string body) {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Writes the header length as a four-byte little-endian int, matching the three header
            // bytes that follow.
            writer.Write(3);
            writer.Write(new byte[] { 7, 7, 7 });
            writer.Write(Encoding.Unicode.GetBytes(body));
            return stream.ToArray();
        }

        /// <summary>
        /// Base64 of the UTF-16 bytes, the form the parser reads for string and list values.
        /// </summary>
        private static string Text(string value) {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(value));
        }

        private static object Parse(byte[] data, out bool parsed) {
            // BlockVerifier is private, so it is found by name and created through its non-public
            // constructor.
            Type type = typeof(LicenseKeyProvider).GetNestedType("BlockVerifier", BindingFlags.NonPublic);
            object license = Activator.CreateInstance(type, true);
            parsed = (bool)type.GetMethod("TryParse", Members).Invoke(license, new object[] { data });
            return license;
        }

        private static object Field(object license, string name) {
            return license.GetType().GetField(name, Members).GetValue(license);
        }

        private static string Refusal() {
            // Validate looks up the provider from GuardedComponent's attribute and throws
            // LicenseException when refused. The message is returned for comparison.
            return Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(GuardedComponent))).Message;
        }

        [Fact]
        public void GetLicenseRefusesMissingBrokenAndExpiredFiles() {
            // The licence file is expected beside the test assembly, named after the type's full
            // name plus ".lic".
            string path = Path.Combine(Path.GetDirectoryName(typeof(GuardedComponent).Assembly.Location), typeof(GuardedComponent).FullName + ".lic");
            try {
                // Deleting first makes the missing-file case hold even if an earlier run left a
                // file behind.
                File.Delete(path);
                Assert.Equal("No licence file at " + path, Refusal());
                // Two bytes are too few to hold even the four-byte header length.
                File.WriteAllBytes(path, new byte[] { 1, 2 });
                Assert.Equal("The licence file is not valid", Refusal());
                File.WriteAllBytes(path, Blob("13648|14930"));
                Assert.Equal("The licence has expired", Refusal());
                // A time-limited licence with a past date gets the same message as one flagged
                // expired.
                File.WriteAllBytes(path, Blob("13384|14930|13680|20200131"));
                Assert.Equal("The licence has expired", Refusal());
            } finally {
                File.Delete(path);
            }
        }

        [Fact]
        public void TryParseReadsEachKindOfValue() {
            // The pairs line up with the asserts below. 14930 sets IsLocked, 0 leaves IsEnabled
            // false, " Acme " is trimmed, an empty value gives "", 42 is read as an int, 20200131
            // as a date, and the last base64 value fills Attributes.
            string body = "13016|14930|13060|0|13094|" + Text(" Acme ") + "|13404||13458|42|13680|20200131|13948|14930|13648|14930|14856|" + Text("a14886b|v14908w");
            object license = Parse(Blob(body), out bool parsed);
            Assert.True(parsed);
            Assert.True((bool)Field(license, "IsLocked"));
            Assert.False((bool)Field(license, "IsEnabled"));
            Assert.Equal("Acme", Field(license, "ProductName"));
            Assert.Equal("", Field(license, "CustomerName"));
            Assert.Equal(42, Field(license, "MaxUsers"));
            Assert.Equal(new DateTime(2020, 1, 31), Field(license, "ExpiryDate"));
            Assert.True((bool)Field(license, "IsExpiredFlag"));
            // An expired licence shows no nag screen, whatever its file says.
            Assert.False((bool)Field(license, "ShowNagScreen"));
            Assert.Equal("v14924w", ((SortedList)Field(license, "Attributes"))["a14902b"]);

            // "many" is not an integer, so parsing fails even though the expired flag read fine.
            Parse(Blob("13648|14930|13458|many"), out parsed);
            Assert.False(parsed);
        }

        [Fact]
        public void OnExpiredSetsTheStatusAndMarksTheLicenceFile() {
            string path = Path.GetTempFileName();
            try {
                File.WriteAllBytes(path, Blob("13384|14930|13680|20200131"));
                // The shared state object that OnExpired updates. It is pointed at the temporary
                // file so the handler rewrites that file.
                LicensingHost.LicenseManager2 state = LicensingHost.LicenseManager2.eMWtungFk();
                state.Location = default; // HDD, the first location
                state.LicenseFilePath = path;
                Type type = typeof(LicenseKeyProvider).GetNestedType("ExpiryHandler", BindingFlags.NonPublic);
                // ExpiryHandler takes the parsed licence and the assembly it guards.
                object handler = Activator.CreateInstance(type, Parse(File.ReadAllBytes(path), out _), typeof(GuardedComponent).Assembly);
                // OnExpired's one argument is passed as null.
                type.GetMethod("OnExpired", Members).Invoke(handler, new object[] { null });

                Assert.Equal("EvaluationExpired", state.Status.ToString());
                // The file is re-read to prove OnExpired wrote the two flags back, not just
                // changed the object in memory.
                object marked = Parse(File.ReadAllBytes(path), out bool parsed);
                Assert.True(parsed);
                Assert.True((bool)Field(marked, "IsExpiredFlag"));
                Assert.True((bool)Field(marked, "IsTimeLimited"));
            } finally {
                File.Delete(path);
            }
        }

        [Fact]
        public void ComputeLicenseKeyIsStableAndFollowsItsSwitches() {
            string key = LicenseKeyProvider.ComputeLicenseKey(true, true, true, true, true, true);
            Assert.Equal(key, LicenseKeyProvider.ComputeLicenseKey(true, true, true, true, true, true));
            // Turning off only the first switch must change the key.
            Assert.NotEqual(key, LicenseKeyProvider.ComputeLicenseKey(false, true, true, true, true, true));
        }

        [Fact]
        public void DecryptEncryptsTheTextWithTheZeroKey() {
            byte[] cipher = Convert.FromBase64String(LicenseKeyProvider.Decrypt("some text"));
            ICryptoTransform decryptor = new RijndaelManaged().CreateDecryptor(new byte[32], new byte[16]);
            // Decrypting the base64 output must give back the input's UTF-16 bytes, so Decrypt's
            // result is a ciphertext of its argument.
            Assert.Equal(Encoding.Unicode.GetBytes("some text"), decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }
}
