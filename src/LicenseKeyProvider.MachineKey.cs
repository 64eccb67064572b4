/*
 * Builds a machine-bound key string from six host values: the machine name, user name, OS version,
 * processor count, first non-empty network adapter address and user domain name. Each included
 * value is hashed with MD5 over its UTF-16 bytes, and two bytes of the hash are formatted into the
 * key. When a value is excluded, the text built so far is hashed instead, so each segment depends
 * on every earlier one. The six identifier methods read the environment, and ComputeLicenseKey
 * calls them under a lock.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;

namespace Licensing {
	internal partial class LicenseKeyProvider : LicenseProvider {

		/// <summary>
		/// Parameters are not in processing order: includeFirst, the fifth argument, controls the
		/// first segment. The same flags on the same host give the same key.
		/// </summary>
		internal static string ComputeLicenseKey(bool includeSecond, bool includeThird, bool includeFourth, bool includeFifth, bool includeFirst, bool includeSixth) {
			object syncRoot;
			// LockObject is held for the whole computation, so calls that lock the same object run
			// one at a time.
			System.Threading.Monitor.Enter(syncRoot = LockObject);
			try {
				string text = StringResources.StringLookup.Get(7438);
				// One MD5 instance serves all six hashes; each ComputeHash call hashes its own
				// input.
				MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
				if (includeFirst) {
					// The 16-byte digest is reduced to bytes 3 and 11, each formatted with a
					// looked-up format string, and a looked-up suffix follows.
					byte[] array = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetFirstIdentifier()));
					text = array[3].ToString(StringResources.StringLookup.Get(7444));
					text = text + array[11].ToString(StringResources.StringLookup.Get(7452)) + StringResources.StringLookup.Get(7460);
				} else {
					// With the first value excluded, the key starts from a looked-up constant,
					// which the next fallback branch then hashes.
					text = StringResources.StringLookup.Get(7466);
				}
				if (includeSecond) {
					byte[] array2 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetSecondIdentifier()));
					text += array2[3].ToString(StringResources.StringLookup.Get(7480));
					text = text + array2[11].ToString(StringResources.StringLookup.Get(7488)) + StringResources.StringLookup.Get(7496);
				} else {
					// Fallbacks hash the accumulated text, not a host value. Positions two to six
					// take bytes 6/7, 15/7, 2/14, 1/9 and 6/8. For example, with the first two
					// flags false, segment two comes from the hash of the constant set above.
					byte[] array3 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array3[6].ToString(StringResources.StringLookup.Get(7502));
					text = text + array3[7].ToString(StringResources.StringLookup.Get(7510)) + StringResources.StringLookup.Get(7518);
				}
				if (includeThird) {
					byte[] array4 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetThirdIdentifier()));
					text += array4[3].ToString(StringResources.StringLookup.Get(7524));
					text = text + array4[11].ToString(StringResources.StringLookup.Get(7532)) + StringResources.StringLookup.Get(7540);
				} else {
					byte[] array5 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array5[15].ToString(StringResources.StringLookup.Get(7546));
					text = text + array5[7].ToString(StringResources.StringLookup.Get(7554)) + StringResources.StringLookup.Get(7562);
				}
				if (includeFourth) {
					byte[] array6 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetFourthIdentifier()));
					text += array6[3].ToString(StringResources.StringLookup.Get(7568));
					text = text + array6[11].ToString(StringResources.StringLookup.Get(7576)) + StringResources.StringLookup.Get(7584);
				} else {
					byte[] array7 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array7[2].ToString(StringResources.StringLookup.Get(7590));
					text = text + array7[14].ToString(StringResources.StringLookup.Get(7598)) + StringResources.StringLookup.Get(7606);
				}
				if (includeFifth) {
					byte[] array8 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetFifthIdentifier()));
					text += array8[3].ToString(StringResources.StringLookup.Get(7612));
					text = text + array8[11].ToString(StringResources.StringLookup.Get(7620)) + StringResources.StringLookup.Get(7628);
				} else {
					byte[] array9 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array9[1].ToString(StringResources.StringLookup.Get(7634));
					text = text + array9[9].ToString(StringResources.StringLookup.Get(7642)) + StringResources.StringLookup.Get(7650);
				}
				// The final segment has no suffix appended.
				if (includeSixth) {
					byte[] array10 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(GetSixthIdentifier()));
					text += array10[3].ToString(StringResources.StringLookup.Get(7656));
					text += array10[11].ToString(StringResources.StringLookup.Get(7664));
				} else {
					byte[] array11 = mD5CryptoServiceProvider.ComputeHash(Encoding.Unicode.GetBytes(text));
					text += array11[6].ToString(StringResources.StringLookup.Get(7672));
					text += array11[8].ToString(StringResources.StringLookup.Get(7680));
				}
				return text;
			} finally {
				// The lock is released even if an identifier lookup or a hash throws.
				System.Threading.Monitor.Exit(syncRoot);
			}
		}

		internal static string GetFirstIdentifier() {
			return Environment.MachineName;
		}

		internal static string GetSecondIdentifier() {
			return Environment.UserName;
		}

		internal static string GetThirdIdentifier() {
			return Environment.OSVersion.ToString();
		}

		internal static string GetFourthIdentifier() {
			return Environment.ProcessorCount.ToString();
		}

		/// <summary>
		/// The physical address of the first network adapter that has one, or empty where none has.
		/// </summary>
		internal static string GetFifthIdentifier() {
			// The first adapter, in the order this call returns them, that has a non-empty address
			// decides the result.
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
				PhysicalAddress address = adapter.GetPhysicalAddress();
				if (address.GetAddressBytes().Length > 0) return address.ToString();
			}
			// With includeFifth true, this empty string is hashed like any other value.
			return "";
		}

		internal static string GetSixthIdentifier() {
			return Environment.UserDomainName;
		}
	}
}
