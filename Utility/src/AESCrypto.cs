namespace Utility
{
    /// <summary>
    /// Encrypts the login password for the server: AES-256-CBC / PKCS7, Base64, with the key
    /// and IV the server shares.
    /// </summary>
    public static class AESCrypto
    {
        private const string KEY = "A1b2C3d4E5f6G7h8I9j0K1l2M3n4O5p6";
        private const string IV = "Q7r8S9t0U1v2W3x4";

        public static string Encrypt(string pstrPlainText)
        {
            //Rijndael with a 16 byte block, CBC and PKCS7 is AES; the 32 byte key makes it AES-256
            return Crypto.RijndaelEncrypt(pstrPlainText, KEY, IV);
        }
    }
}
