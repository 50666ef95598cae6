// Stands in for the licence library SharpdeskLicenseAuth (trial validation and key encryption).
// It always refuses: validation reports an expired trial, no key can be stored, nothing decrypts to a key.
using System;

namespace SharpdeskLicenseAuth
{
    public static class SharpdeskLicenseAuth
    {
        public static string validateform()
        {
            return "Expired";
        }

        public static string Encrypt(string plainText)
        {
            throw new InvalidOperationException("The licence library is not available.");
        }

        public static string Decrypt(string cipherText)
        {
            return string.Empty;
        }
    }
}
