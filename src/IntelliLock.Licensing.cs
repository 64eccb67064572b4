namespace Licensing {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using LicenseSource = IntelliLock.Licensing.LicenseLocation;

    internal partial class LicenseKeyProvider : LicenseProvider {

        /// <summary>
        /// Checks the licence file named type.FullName + ".lic" in the folder of type's assembly.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            lock (LicenseLock) {
                LicenseFilePath = Path.Combine(Path.GetDirectoryName(type.Assembly.Location), type.FullName + ".lic");
                LicensingHost.LicenseManager2 state = LicensingHost.LicenseManager2.eMWtungFk();
                BlockVerifier license = new BlockVerifier();
                string reason = null;
                if (!File.Exists(LicenseFilePath))
                    reason = "No licence file at " + LicenseFilePath;
                else if (!license.TryParse(File.ReadAllBytes(LicenseFilePath)))
                    reason = "The licence file is not valid";
                else if (license.IsExpiredFlag || license.IsTimeLimited && DateTime.Now >= license.ExpiryDate) {
                    state.erEAs6yBV(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
                    reason = "The licence has expired";
                } else if (state.Status == IntelliLock.Licensing.LicenseStatus.EvaluationExpired)
                    reason = "The evaluation has expired";
                if (reason != null) {
                    if (allowExceptions) throw new LicenseException(type, instance, reason);
                    return null;
                }
                state.Location = IntelliLock.Licensing.LicenseLocation.HDD;
                state.LicenseFilePath = LicenseFilePath;
                if (license.IsTimeLimited) ArmExpiry(license, type.Assembly);
                return new KeyLicense(license.LicenseKey);
            }
        }

        /// <summary>
        /// A timer waits at most 4294967294 ms (about 49 days); a licence that ends later is armed
        /// by a later start.
        /// </summary>
        private static void ArmExpiry(BlockVerifier license, System.Reflection.Assembly assembly) {
            if (ExpiryHandler.Instance != null) ExpiryHandler.Instance.Release();
            double due = (license.ExpiryDate - DateTime.Now).TotalMilliseconds;
            if (due > 4294967294) return;
            ExpiryHandler handler = new ExpiryHandler(license, assembly);
            handler.ExpiryTimer = new System.Threading.Timer(handler.OnExpired, null, (long)due, System.Threading.Timeout.Infinite);
            ExpiryHandler.Instance = handler;
        }

        internal static void ShowMessage(string text) {
            System.Windows.Forms.MessageBox.Show(text);
        }

        private class KeyLicense : License {
            private string key;

            public KeyLicense(string key) {
                this.key = key;
            }

            public override string LicenseKey {
                get { return key; }
            }

            public override void Dispose() { }
        }

        private partial class BlockVerifier {

            internal bool TryParse(byte[] data) {
                try {
                    MemoryStream stream = new MemoryStream(data);
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Position = 0;
                    byte[] header = reader.ReadBytes(reader.ReadInt32());
                    byte[] body = reader.ReadBytes((int)(stream.Length - 4 - header.Length));
                    reader.Close();
                    string text = System.Text.Encoding.Unicode.GetString(body, 0, body.Length);
                    Entries.Clear();
                    Attributes.Clear();
                    string[] pairs = text.Split('|');
                    for (int i = 0; i < pairs.Length / 2; i++) {
                        string key = pairs[i * 2];
                        if (key == StringResources.StringLookup.e0VAsq9Rp(13016))
                            IsLocked = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13060))
                            IsEnabled = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13094))
                            ProductName = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13136))
                            AllowOffline = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13158))
                            IsPerpetual = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13180))
                            IsTrialMode = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13206))
                            HasNetworkCheck = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13234))
                            IsSigned = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13244))
                            IsRegistered = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13254))
                            ebPOMF5WO = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13266))
                            IsDemo = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13274))
                            IsSiteLicense = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13298))
                            ContactEmail = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13324))
                            IsOemLicense = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13334))
                            IsFloating = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13356))
                            IsMachineBound = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13384))
                            IsTimeLimited = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13404))
                            CustomerName = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13434))
                            CompanyName = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13458))
                            MaxUsers = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13502))
                            MaxMachines = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13534))
                            IsNetworkAllowed = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13572))
                            IsClockTampered = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13604))
                            RemainingDays = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13648))
                            IsExpiredFlag = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13680))
                            ExpiryDate = ParseDate(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13724))
                            IsReadOnly = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13748))
                            Revision = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13784))
                            IsBlocked = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13802))
                            LicenseVersion = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13832))
                            IsEvaluation = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13856))
                            GracePeriod = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13892))
                            IsLegacy = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13914))
                            BuildNumber = ParseInt(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13948))
                            ShowNagScreen = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(13964))
                            IsAutoRenew = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14012))
                            IsPrepaid = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14066))
                            IsTamperChecked = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14092))
                            KeepWindowOnTop = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14126))
                            IsDebugBuild = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14174))
                            IsTrustedHost = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14200))
                            IsSerialBound = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14226))
                            IsHardwareBound = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14264))
                            IsOfflineOnly = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14310))
                            IsRenewable = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14346))
                            IsSupportIncluded = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14376))
                            IsUnlimited = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14400))
                            ShowReminder = ParseFlag(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14432))
                            LicenseKey = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14470))
                            ProductVersion = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14508))
                            ProductCode = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14558))
                            HardwareId = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14616))
                            MachineId = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14664))
                            ResellerName = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14706))
                            SupportUrl = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14742))
                            Message = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14786))
                            PurchaseUrl = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14830))
                            ActivationUrl = ParseText(pairs[i * 2 + 1]);
                        else if (key == StringResources.StringLookup.e0VAsq9Rp(14856)) {
                            string attributeText = ParseText(pairs[i * 2 + 1]);
                            string[] attributePairs = attributeText.Split('|');
                            for (int j = 0; j < attributePairs.Length / 2; j++)
                                Attributes.Add(attributePairs[j * 2].Replace(StringResources.StringLookup.e0VAsq9Rp(14886), StringResources.StringLookup.e0VAsq9Rp(14902)), attributePairs[j * 2 + 1].Replace(StringResources.StringLookup.e0VAsq9Rp(14908), StringResources.StringLookup.e0VAsq9Rp(14924)));
                        }
                    }
                    if (IsClockTampered | IsExpiredFlag | IsReadOnly | IsBlocked | IsEvaluation | IsLegacy) ShowNagScreen = false;
                } catch {
                    return false;
                }
                return true;
            }

            internal bool ParseFlag(string value) {
                if (value == StringResources.StringLookup.e0VAsq9Rp(14930)) return true;
                return false;
            }

            internal int ParseInt(string value) {
                return Convert.ToInt32(value);
            }

            internal string ParseText(string value) {
                if (value.Length != 0) {
                    byte[] bytes = System.Convert.FromBase64String(value);
                    return System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length).Trim();
                } else
                    return "";
            }

            internal DateTime ParseDate(string value) {
                string year = value.Substring(0, 4);
                string month = value.Substring(4, 2);
                string day = value.Substring(6, 2);
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
            }
        }

        internal class ActivationWrapper {
            private ActivationService service;

            public ActivationWrapper(string url) {
                service = new ActivationService(url);
            }

            public byte[] Activate2(byte[] license) {
                return service.Activate(license);
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Web.Services.WebServiceBindingAttribute(Name="ActivationServiceSoap", Namespace="http://tempuri.org/")]
        internal class ActivationService : System.Web.Services.Protocols.SoapHttpClientProtocol {

            private System.Threading.SendOrPostCallback activateCompletedCallback;

            private ActivateCompletedEventHandler activateCompleted;

            public ActivationService(string url) {
                this.Url = url;
            }

            public event ActivateCompletedEventHandler ActivateCompleted {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    activateCompleted += value;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    activateCompleted -= value;
                }
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Activate", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
            public byte[] Activate([System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")] byte[] license) {
                object[] results = Invoke(StringResources.StringLookup.e0VAsq9Rp(14936), new object[] {
                    license
                });
                return ((byte[])(results[0]));
            }

            public System.IAsyncResult BeginActivate(byte[] license, System.AsyncCallback callback, object asyncState) {
                return BeginInvoke(StringResources.StringLookup.e0VAsq9Rp(14956), new object[] {
                    license
                }, callback, asyncState);
            }

            public byte[] EndActivate(System.IAsyncResult asyncResult) {
                object[] results = EndInvoke(asyncResult);
                return ((byte[])(results[0]));
            }

            public void ActivateAsync(byte[] license) {
                ActivateAsync(license, null);
            }

            public void ActivateAsync(byte[] license, object userState) {
                if ((activateCompletedCallback == null)) {
                    activateCompletedCallback = new System.Threading.SendOrPostCallback(OnActivateCompleted);
                }
                InvokeAsync(StringResources.StringLookup.e0VAsq9Rp(14976), new object[] {
                    license
                }, activateCompletedCallback, userState);
            }

            private void OnActivateCompleted(object arg) {
                if ((activateCompleted != null)) {
                    System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                    activateCompleted(this, new ActivateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
                }
            }

            public void CancelActivate(object userState) {
                base.CancelAsync(userState);
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

        [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        internal class ActivateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

            private object[] results;

            internal ActivateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                    base(exception, cancelled, userState) {
                this.results = results;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public byte[] Result() {
                RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }

        private class ExpiryHandler {
            internal static ExpiryHandler Instance;
            internal System.Threading.Timer ExpiryTimer;

            private BlockVerifier license;
            private System.Reflection.Assembly assembly;

            public ExpiryHandler(BlockVerifier license, System.Reflection.Assembly assembly) {
                this.assembly = assembly;
                this.license = license;
            }

            public void Release() {
                if (ExpiryTimer != null) ExpiryTimer.Dispose();
                Instance = null;
            }

            internal void OnExpired(object state) {
                try {
                    ExpiryTimer.Dispose();
                } catch { }
                try {
                    LicensingHost.LicenseManager2.eMWtungFk().erEAs6yBV(IntelliLock.Licensing.LicenseStatus.EvaluationExpired);
                    if (LicensingHost.LicenseManager2.eMWtungFk().e6sPxRC38() == IntelliLock.Licensing.LicenseLocation.HDD)
                        LicensingHost.LicenseManager2.eMWtungFk().eJSDDYDHY(LicensingHost.LicenseManager2.eMWtungFk().eafU7MVIf());
                    if (LicensingHost.LicenseManager2.eMWtungFk().e6sPxRC38() == IntelliLock.Licensing.LicenseLocation.ExternalAssembly)
                        LicensingHost.LicenseManager2.eMWtungFk().eO0urkQ6A(LicensingHost.LicenseManager2.eMWtungFk().eafU7MVIf());
                    if (license.ShowReminder) {
                        ReminderCallback.reminderTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new ReminderCallback().OnReminder), null, 90000, 30000);
                        if (license.KeepWindowOnTop) {
                            try {
                                EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false);
                            } catch { }
                        }
                        string message = license.Message;
                        ShowMessage(message);
                    }
                    if (license.KeepWindowOnTop) {
                        try {
                            TerminateProcess(GetCurrentProcess(), 1);
                        } catch { }
                    }
                } catch { }
            }
        }

        private class ReminderCallback {
            internal static System.Threading.Timer reminderTimer;

            internal void OnReminder(object state) {
                reminderTimer.Dispose();
                try {
                    TerminateProcess(GetCurrentProcess(), 1);
                } catch { }
            }
        }

        private partial class DelayedLoader {
            internal static DelayedLoader Instance;
            internal System.Threading.Timer loadTimer;
            internal int attempts;
            internal int maxAttempts;

            private BlockVerifier licenseData;
            private LicenseSource source;
            private Type targetType;
            private byte[] payload;
            private byte[] signature;

            public DelayedLoader(BlockVerifier licenseData, LicenseSource source, Type targetType, byte[] payload, byte[] signature) {
                this.payload = new byte[0];
                this.signature = new byte[0];
                this.licenseData = licenseData;
                this.source = source;
                this.targetType = targetType;
                this.payload = payload;
                this.signature = signature;
            }

            public void Release() {
                if (loadTimer != null) loadTimer.Dispose();
                Instance = null;
            }
        }
    }
}

namespace LicensingHost {
    using System;
    using System.IO;
    using IntelliLock.Licensing;

    /// <summary>
    /// The one licence state of the program: its status, and where GetLicense found the licence.
    /// </summary>
    internal class LicenseManager2 {
        private static LicenseManager2 instance;

        internal LicenseStatus Status;
        internal LicenseLocation Location;
        internal string LicenseFilePath;

        internal static LicenseManager2 eMWtungFk() {
            if (instance == null) instance = new LicenseManager2();
            return instance;
        }

        internal void erEAs6yBV(LicenseStatus status) {
            Status = status;
        }

        internal LicenseLocation e6sPxRC38() {
            return Location;
        }

        internal string eafU7MVIf() {
            return LicenseFilePath;
        }

        /// <summary>
        /// Appends the expired flag's pair to the licence file's body, so that a later start is
        /// refused even with the clock turned back.
        /// </summary>
        internal void eJSDDYDHY(string path) {
            byte[] data = File.ReadAllBytes(path);
            string pair = StringResources.StringLookup.e0VAsq9Rp(13648) + "|" + StringResources.StringLookup.e0VAsq9Rp(14930);
            if (data.Length > 4 + BitConverter.ToInt32(data, 0)) pair = "|" + pair;
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(pair);
            using (FileStream stream = new FileStream(path, FileMode.Append)) stream.Write(bytes, 0, bytes.Length);
        }

        internal void eO0urkQ6A(string path) {
            eJSDDYDHY(path);
        }
    }
}

namespace IntelliLock.Licensing {
    internal enum LicenseStatus {
        NotExpired,
        EvaluationExpired
    }

    internal enum LicenseLocation {
        HDD,
        ExternalAssembly
    }
}
