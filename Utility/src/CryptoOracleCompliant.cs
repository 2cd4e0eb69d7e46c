using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using Utility;

namespace Utility
{
    /// <summary>
    /// 3DES Encryption & Decryption which is to be compliant with Oracle Systems
    /// </summary>
    public class CryptoOracleCompliant
    {
        #region Text Encryption

        #region 3DES
        public static string TripleDESEncrypt(string pstrPlainText, string pstrKey)
        {
            string strIV = "0123456789ABCDEF";
            return Encrypt(pstrPlainText, pstrKey, strIV, SymmetricAlgorithmType.TripleDES);
        }

        private static string Encrypt(string pstrPlainText, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            //Convert Text to Binary format
            byte[] abPlainData = Encoding.UTF8.GetBytes(pstrPlainText);

            //Convert Key to Binary format
            byte[] abKey = Encoding.UTF8.GetBytes(pstrKey);

            //Convert IV in HEX format to binary
            byte[] abIV = CryptoHelper.GetBytesFromHexString(pstrIV);

            //Encrypt the data
            byte[] abEncryptedData = Encrypt(abPlainData, abKey, abIV, poAlgorithmType);

            //Return the encrypted data in HEX format
            return CryptoHelper.GetHexString(abEncryptedData);
        }

        private static byte[] Encrypt(byte[] pabPlainData, byte[] pabKey, byte[] pabIV, SymmetricAlgorithmType poAlgorithmType)
        {
            //Creat memory streams
            MemoryStream msEncryptedData = new MemoryStream();

            //Create the algorithm object
            SymmetricAlgorithm objAlgorithm = new TripleDESCryptoServiceProvider();

            //Set the padding mode as ANSIX923
            objAlgorithm.Padding = PaddingMode.ANSIX923;

            //Create the crypto stream
            CryptoStream cs = new CryptoStream(msEncryptedData, objAlgorithm.CreateEncryptor(pabKey, pabIV), CryptoStreamMode.Write);

            //Write plain text to the crypto stream
            cs.Write(pabPlainData, 0, pabPlainData.Length);

            //Flush to the final block
            cs.FlushFinalBlock();

            //Close the Crypto Stream
            cs.Close();

            //Return the Encrypted data
            return msEncryptedData.ToArray();
        }
        #endregion 3DES

        #endregion Text Encryption

        #region Text Decryption

        #region 3DES
        public static string TripleDESDecrypt(string pstrEncryptedText, string pstrKey)
        {
            string strIV = "0123456789ABCDEF";
            return Decrypt(pstrEncryptedText, pstrKey, strIV, SymmetricAlgorithmType.TripleDES);
        }

        private static string Decrypt(string pstrEncryptedText, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            //Convert Encrypted Text to Binary format
            byte[] abEncryptedData = CryptoHelper.GetBytesFromHexString(pstrEncryptedText);

            //Convert Key to Binary format
            byte[] abKey = Encoding.UTF8.GetBytes(pstrKey);

            //Convert IV in HEX format to binary
            byte[] abIV = CryptoHelper.GetBytesFromHexString(pstrIV);

            //Decrypt the data
            byte[] abPlainData = Decrypt(abEncryptedData, abKey, abIV, poAlgorithmType);

            //Return the Plain text data
            return Encoding.UTF8.GetString(abPlainData);
        }

        private static byte[] Decrypt(byte[] pabEncryptedData, byte[] pabKey, byte[] pabIV, SymmetricAlgorithmType poAlgorithmType)
        {
            //Create memory streams
            MemoryStream msEncryptedData = new MemoryStream(pabEncryptedData);

            //Create the algorithm object
            SymmetricAlgorithm objAlgorithm = new TripleDESCryptoServiceProvider();

            //Set the padding mode as ANSIX923
            objAlgorithm.Padding = PaddingMode.ANSIX923;

            //Create Crypto stream
            CryptoStream cs = new CryptoStream(msEncryptedData, objAlgorithm.CreateDecryptor(pabKey, pabIV), CryptoStreamMode.Read);

            //Create stream readerfrom crypto stream
            StreamReader sr = new StreamReader(cs);

            //Read the data from the stream reader
            string strPlainText = sr.ReadToEnd();

            //Return the binary values
            return Encoding.UTF8.GetBytes(strPlainText);
        }
        #endregion 3DES

        #endregion Text Decryption
    }
}
