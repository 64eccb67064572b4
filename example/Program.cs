/*
 * Asks LicenseManager to validate GuardedComponent, whose attribute names LicenseKeyProvider as
 * its provider, and prints the grant or the refusal's message; then prints the machine key with
 * all six switches on, and Decrypt's output for the first argument.
 */
using System;
using System.ComponentModel;
using Licensing;

namespace Example {
    /// <summary>
    /// Plays the component of the program that the library guards.
    /// </summary>
    [LicenseProvider(typeof(LicenseKeyProvider))]
    internal class GuardedComponent {
    }

    internal static class Program {
        private static void Main(string[] args) {
            try {
                LicenseManager.Validate(typeof(GuardedComponent));
                Console.WriteLine("Licence granted");
            } catch (LicenseException e) {
                Console.WriteLine("Licence refused: " + e.Message);
            }
            Console.WriteLine("Machine key: " + LicenseKeyProvider.ComputeLicenseKey(true, true, true, true, true, true));
            // With no arguments, Decrypt gets an empty string instead of reading past the end of
            // args.
            Console.WriteLine("Encrypted: " + LicenseKeyProvider.Decrypt(args.Length > 0 ? args[0] : ""));
        }
    }
}
