/*
 * Declares the Win32 entry points and the shared state for a LicenseProvider subclass that is
 * hidden from designers. The imports cover disabling window input, reading the module path, ending
 * the process, raw file reads and writes, and listing network adapters. The static fields (locks,
 * sorted caches, byte arrays and paired string/flag values) are shared by every instance, while
 * the five seeds belong to each instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Licensing
{
    [DesignTimeVisible(false)]
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        /// <summary>
        /// Passing bEnable as false blocks mouse and keyboard input to the window; the return value
        /// reports whether the window was already disabled, not whether the call worked.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool EnableWindow(nint hWnd, bool bEnable);

        /// <summary>
        /// nSize is the buffer size in characters and must not exceed the StringBuilder capacity. A
        /// return of 0 means failure, and Marshal.GetLastWin32Error then gives the cause.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        public static extern uint GetModuleFileName([In] nint hModule, [Out] StringBuilder lpFilename, [In][MarshalAs(UnmanagedType.U4)] int nSize);

        /// <summary>
        /// With the pseudo-handle from GetCurrentProcess this ends the calling process at once, so
        /// no finally blocks or finalizers run.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "TerminateProcess", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(nint hProcess, int uExitCode);

        /// <summary>
        /// The returned pseudo-handle stands for the current process and does not need CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern nint GetCurrentProcess();

        /// <summary>
        /// Only the low 32 bits of the size come back; the high part is written through
        /// lpFileSizeHigh unless that pointer is zero, and a return of 0xFFFFFFFF may signal
        /// failure.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetFileSize", SetLastError = true)]
        private static extern uint GetFileSize(uint hFile, nint lpFileSizeHigh);

        /// <summary>
        /// A non-zero return means success; lpNumberOfBytesRead then holds the count, which is 0 at
        /// end of file.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
        private static extern uint ReadFile(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, nint lpOverlapped);

        /// <summary>
        /// This overload sets the last error and returns the handle as uint, so the invalid-handle
        /// value appears as 0xFFFFFFFF.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CreateFile", SetLastError = true)]
        private static extern uint CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, nint lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, nint hTemplateFile);

        /// <summary>
        /// Differs from the overload above only in int and nint types and in not setting the last
        /// error; C# picks between them by the argument types.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
        private static extern nint CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, nint lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, nint hTemplateFile);

        [DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, nint lpOverlapped);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        private static extern bool CloseHandle(uint hObject);

        /// <summary>
        /// A buffer that is too small returns ERROR_BUFFER_OVERFLOW (111) and writes the needed
        /// size into pOutBufLen, so callers usually call twice.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(nint pAdapterInfo, ref long pOutBufLen);

        internal static object LicenseLock = new object();

        internal static object LockObject = new object();

        private static SortedList LicenseCache;

        private static SortedList KeyCache;

        private static bool IsInitialized;

        private static bool IsValidated;

        internal static byte[] PublicKeyBlob;

        private uint SeedA;

        private uint SeedB;

        private uint SeedC;

        private uint SeedD;

        private uint SeedE;

        internal static byte[] ConfigBytes;

        internal static byte[] SaltBytes;

        internal static string ProductName;

        private static string LicenseFilePath;

        internal static string MachineIdentifier;

        internal static string UserName;

        /// <summary>
        /// Each string value starts as null and has a bool flag beside it, so "not set" can be told
        /// apart from a value that was set.
        /// </summary>
        private static string LicenseKey = null;

        private static bool HasLicenseKey;

        private static string ActivationCode = null;

        private static bool HasActivationCode;

        private static string ExpiryDate = null;

        private static bool HasExpiryDate;

        private static string CompanyName = null;

        private static bool HasCompanyName;

        private static string HardwareId = null;

        private static bool HasHardwareId;

        private static string Signature = null;

        private static bool HasSignature;

        private static string ServerResponse = null;

        private static bool HasServerResponse;

        /// <summary>
        /// Equals 1/2^31, so a 31-bit value scales into [0, 1); for example 2^31 - 1 gives about
        /// 0.9999999995.
        /// </summary>
        private const double RandomScaleHigh = 4.656612873077393E-10;

        /// <summary>
        /// Equals 1/2^32, the matching scale for a full 32-bit unsigned value.
        /// </summary>
        private const double RandomScaleLow = 2.3283064365386963E-10;

        private const uint MixConstantA = 842502087U;

        private const uint MixConstantB = 3579807591U;

        private const uint MixConstantC = 273326509U;

        /// <summary>
        /// 2^30 and 2^31, the two top bits of a uint.
        /// </summary>
        private const uint BitFlagBit30 = 1073741824U;

        private const uint BitFlagBit31 = 2147483648U;

        private const uint StateOne = 1U;

        private const uint StateTwo = 2U;

        private const uint ModeOne = 1U;

        private const uint ModeTwo = 2U;

        private const uint ModeThree = 3U;

        private const uint ModeFour = 4U;
    }
}
