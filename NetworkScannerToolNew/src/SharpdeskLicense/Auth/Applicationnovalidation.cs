namespace NetworkScannerToolNew.SharpdeskLicense.Auth
{
    public static class Applicationnovalidation
    {
        /// <summary>
        /// A product key starts with its two-character prefix and has the product key pattern.
        /// </summary>
        public static bool checkPrefix(string prefix, string productKey)
        {
            return productKey.StartsWith(prefix) && LicenseValidation.CheckProductKeyPatternValid(productKey);
        }
    }
}
