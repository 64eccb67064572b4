/*
 * Declares the record that LicenseKeyProvider fills from one licence file: two sorted lists plus
 * one typed field per value, which the tests read by name through reflection. Every field starts
 * at its type default (false, 0, null or DateTime.MinValue) until a value sets it.
 */
namespace Licensing {
    using System;
    using System.Collections;
    using System.ComponentModel;

    internal partial class LicenseKeyProvider : LicenseProvider {

        /// <summary>
        /// One licence's values, as TryParse reads them from its file.
        /// </summary>
        private partial class BlockVerifier {
            internal SortedList Entries = new SortedList();
            /// <summary>
            /// Holds pairs taken from one base64 field of the file whose decoded text is itself
            /// split at '|' into key and value. SortedList keeps them ordered by key.
            /// </summary>
            internal SortedList Attributes = new SortedList();

            internal bool IsLocked;
            internal bool IsEnabled;
            /// <summary>
            /// Read as base64 UTF-16 text and trimmed, so a file value of " Acme " gives "Acme".
            /// </summary>
            internal string ProductName;
            internal bool AllowOffline;
            internal bool IsPerpetual;
            internal bool IsTrialMode;
            internal bool HasNetworkCheck;
            internal bool IsSigned;
            internal bool IsRegistered;
            internal bool ebPOMF5WO;
            internal bool IsDemo;
            internal bool IsSiteLicense;
            internal string ContactEmail;
            internal bool IsOemLicense;
            internal bool IsFloating;
            internal bool IsMachineBound;
            /// <summary>
            /// OnExpired sets this and IsExpiredFlag and writes both back into the licence file. A
            /// re-read of that file then shows them as true.
            /// </summary>
            internal bool IsTimeLimited;
            /// <summary>
            /// An empty value in the file gives an empty string here, not null.
            /// </summary>
            internal string CustomerName;
            internal string CompanyName;
            /// <summary>
            /// Parsed from decimal text. A value such as "many" makes the whole TryParse return
            /// false.
            /// </summary>
            internal int MaxUsers;
            internal int MaxMachines;
            internal bool IsNetworkAllowed;
            internal bool IsClockTampered;
            internal int RemainingDays;
            internal bool IsExpiredFlag;
            /// <summary>
            /// Read from yyyyMMdd text, as in the tests, so 20200131 gives 2020-01-31.
            /// </summary>
            internal DateTime ExpiryDate;
            internal bool IsReadOnly;
            internal int Revision;
            internal bool IsBlocked;
            internal int LicenseVersion;
            internal bool IsEvaluation;
            internal int GracePeriod;
            internal bool IsLegacy;
            internal int BuildNumber;
            /// <summary>
            /// Comes out false whenever the licence is expired, even if the file sets it.
            /// </summary>
            internal bool ShowNagScreen;
            internal bool IsAutoRenew;
            internal bool IsPrepaid;
            internal bool IsTamperChecked;
            internal bool KeepWindowOnTop;
            internal bool IsDebugBuild;
            internal bool IsTrustedHost;
            internal bool IsSerialBound;
            internal bool IsHardwareBound;
            internal bool IsOfflineOnly;
            internal bool IsRenewable;
            internal bool IsSupportIncluded;
            internal bool IsUnlimited;
            internal bool ShowReminder;
            internal string LicenseKey;
            internal string ProductVersion;
            internal string ProductCode;
            internal string HardwareId;
            internal string MachineId;
            internal string ResellerName;
            internal string SupportUrl;
            internal string Message;
            internal string PurchaseUrl;
            internal string ActivationUrl;
        }
    }
}
