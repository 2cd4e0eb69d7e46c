using System;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace Utility
{
    /// <summary>
    /// Encryption & Decryption
    /// </summary>
    public class Crypto
    {
        #region Encryption
        #region Text Encryption
        public static string DESEncrypt(string pstrPlainText, string pstrKey, string pstrIV)
        {
            return Encrypt(pstrPlainText, pstrKey, pstrIV, SymmetricAlgorithmType.DES);
        }

        public static string TripleDESEncrypt(string pstrPlainText, string pstrKey, string pstrIV)
        {
            return Encrypt(pstrPlainText, pstrKey, pstrIV, SymmetricAlgorithmType.TripleDES);
        }

        public static string RC2Encrypt(string pstrPlainText, string pstrKey, string pstrIV)
        {
            return Encrypt(pstrPlainText, pstrKey, pstrIV, SymmetricAlgorithmType.RC2);
        }

        public static string RijndaelEncrypt(string pstrPlainText, string pstrKey, string pstrIV)
        {
            return Encrypt(pstrPlainText, pstrKey, pstrIV, SymmetricAlgorithmType.Rijndael);
        }

        public static string AESEncrypt(string pstrPlainText, string pstrKey, string pstrIV)
        {
            if (pstrPlainText == null || pstrPlainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (pstrKey == null || pstrKey.Length <= 0)
                throw new ArgumentNullException("Key");

            // Create AesManaged
            using (AesManaged aes = new AesManaged())
            {
                aes.Key = Encoding.UTF8.GetBytes(pstrKey);
                aes.IV = Encoding.UTF8.GetBytes(pstrIV);

                // Create encryptor
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                // Create MemoryStream
                using (MemoryStream ms = new MemoryStream())
                {
                    // Create crypto stream using the CryptoStream class. This class is the 
                    // key to encryption and encrypts and decrypts data from any given stream. 
                    // In this case, we will pass a memory stream to encrypt
                    using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        //  Create StreamWriter and write data to a stream
                        using (StreamWriter sw = new StreamWriter(cs))
                            sw.Write(pstrPlainText);

                        return Convert.ToBase64String(ms.ToArray());

                    }
                }
            }
        }

        public static string AESEncrypt(string pstrPlainText, string pstrKey)
        {
            return Encrypt(pstrPlainText, pstrKey, String.Empty, SymmetricAlgorithmType.AES);
        }

        private static string Encrypt(string pstrPlainText, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            byte[] abEncryptedText;
            byte[] abPlainText;
            byte[] abKey;
            byte[] abIV;
            SymmetricAlgorithm objAlgorithm = null;

            //Convert Plain Text, Key & IV to byte arrrays
            abPlainText = Encoding.UTF8.GetBytes(pstrPlainText);
            abKey = Encoding.UTF8.GetBytes(pstrKey);
            abIV = Encoding.UTF8.GetBytes(pstrIV);

            if (pstrIV == String.Empty && poAlgorithmType == SymmetricAlgorithmType.AES)
                abIV = new System.Security.Cryptography.AesManaged().IV;



            //Getting instance of Symmetric algorithm object
            objAlgorithm = CryptoHelper.GetSymmetricAlgorithmObject(poAlgorithmType);

            //Creating streams
            MemoryStream msEncryptedText = new MemoryStream();
            //A generated IV goes before the encrypted text, where Decrypt reads it
            if (pstrIV == String.Empty && poAlgorithmType == SymmetricAlgorithmType.AES)
                msEncryptedText.Write(abIV, 0, abIV.Length);
            CryptoStream cs = new CryptoStream(msEncryptedText, objAlgorithm.CreateEncryptor(abKey, abIV), CryptoStreamMode.Write);

            //Encrypt the Plain Text
            cs.Write(abPlainText, 0, abPlainText.Length);

            //Flush the cryptostream
            cs.FlushFinalBlock();

            //Get encrypted text from the memory stream
            abEncryptedText = msEncryptedText.ToArray();

            //Convert to Base64 string
            return Convert.ToBase64String(abEncryptedText);
        }
        #endregion Text Encryption


        #region Text Decryption
        public static string DESDecrypt(string pstrEncryptedText, string pstrKey, string pstrIV)
        {
            return Decrypt(pstrEncryptedText, pstrKey, pstrIV, SymmetricAlgorithmType.DES);
        }

        public static string TripleDESDecrypt(string pstrEncryptedText, string pstrKey, string pstrIV)
        {
            return Decrypt(pstrEncryptedText, pstrKey, pstrIV, SymmetricAlgorithmType.TripleDES);
        }

        public static string RC2Decrypt(string pstrEncryptedText, string pstrKey, string pstrIV)
        {
            return Decrypt(pstrEncryptedText, pstrKey, pstrIV, SymmetricAlgorithmType.RC2);
        }

        public static string RijndaelDecrypt(string pstrEncryptedText, string pstrKey, string pstrIV)
        {
            return Decrypt(pstrEncryptedText, pstrKey, pstrIV, SymmetricAlgorithmType.Rijndael);
        }

        public static string Decrypt(string pstrEncryptedText, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            byte[] abEncryptedText;
            byte[] abKey;
            byte[] abIV;
            SymmetricAlgorithm objAlgorithm = null;

            //Convert Encrypted Text, Key & IV to byte arrrays
            abEncryptedText = Convert.FromBase64String(pstrEncryptedText);
            abKey = Encoding.UTF8.GetBytes(pstrKey);
            abIV = Encoding.UTF8.GetBytes(pstrIV);

            //Getting instance of Symmetric algorithm object
            objAlgorithm = CryptoHelper.GetSymmetricAlgorithmObject(poAlgorithmType);

            //Creating streams
            MemoryStream msEncryptedText = new MemoryStream(abEncryptedText);
            if (pstrIV == String.Empty && poAlgorithmType == SymmetricAlgorithmType.AES)
            {
                abIV = new byte[16];
                msEncryptedText.Read(abIV, 0, abIV.Length);
            }
            CryptoStream cs = new CryptoStream(msEncryptedText, objAlgorithm.CreateDecryptor(abKey, abIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);

            //Decrypt the Encrypted Stream
            string strPlainText = sr.ReadToEnd();

            //Return decrypted text from Stream reader
            return strPlainText;
        }
        #endregion Text Decryption

        #region File Encryption
        /// <summary>
        /// Encrypt a data file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool DESEncryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return EncryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.DES);
        }

        /// <summary>
        /// Encrypt a data file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool TripleDESEncryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return EncryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.TripleDES);
        }

        /// <summary>
        /// Encrypt a data file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool RC2EncryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return EncryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.RC2);
        }

        /// <summary>
        /// Encrypt a data file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool RijndaelEncryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return EncryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.Rijndael);
        }

        private static bool EncryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            byte[] abKey;
            byte[] abIV;
            int intCount;

            byte[] bBuff = new byte[255];

            abKey = Encoding.UTF8.GetBytes(pstrKey);
            abIV = Encoding.UTF8.GetBytes(pstrIV);

            //Create Streams to read from input file and write to output file
            FileStream fsInputFile = new FileStream(pstrInputFile, FileMode.Open, FileAccess.Read);
            FileStream fsOutputFile = new FileStream(pstrOutputFile, FileMode.OpenOrCreate, FileAccess.Write);

            //Truncate the Output file
            fsOutputFile.SetLength(0);

            //Get the Algorithm Object
            SymmetricAlgorithm objAlgorithm = CryptoHelper.GetSymmetricAlgorithmObject(poAlgorithmType);

            //Encrypt the Input File and copy it to the output file
            CryptoStream cs = new CryptoStream(fsOutputFile, objAlgorithm.CreateEncryptor(abKey, abIV), CryptoStreamMode.Write);

            //Start a loop till the end of the file and encrypt data
            while (fsInputFile.Position < fsInputFile.Length)
            {
                //Read 255 bytes from the file
                intCount = fsInputFile.Read(bBuff, 0, 255);

                //Write to the encryption stream
                cs.Write(bBuff, 0, intCount);
            }

            //Flush the crypto stream
            cs.Flush();
            cs.Close();

            //Close input Output files
            fsInputFile.Close();
            fsOutputFile.Close();

            return true;
        }
        #endregion File Encryption

        #region File Decryption
        /// <summary>
        /// Decrypts a file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool DESDecryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return DecryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.DES);
        }

        /// <summary>
        /// Decrypts a file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool TripleDESDecryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return DecryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.TripleDES);
        }

        /// <summary>
        /// Decrypts a file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool RC2DecryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return DecryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.RC2);
        }

        /// <summary>
        /// Decrypts a file
        /// </summary>
        /// <param name="pstrInputFile">Input file name</param>
        /// <param name="pstrOutputFile">Output file name</param>
        /// <param name="pstrKey">Key</param>
        /// <param name="pstrIV">IV</param>
        public static bool RijndaelDecryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV)
        {
            return DecryptFile(pstrInputFile, pstrOutputFile, pstrKey, pstrIV, SymmetricAlgorithmType.Rijndael);
        }

        private static bool DecryptFile(string pstrInputFile, string pstrOutputFile, string pstrKey, string pstrIV, SymmetricAlgorithmType poAlgorithmType)
        {
            byte[] abKey;
            byte[] abIV;

            //Convert Key and IV to Byte format
            abKey = Encoding.UTF8.GetBytes(pstrKey);
            abIV = Encoding.UTF8.GetBytes(pstrIV);

            //Create Streams to Read from input file and write to output file
            FileStream fsInputFile = new FileStream(pstrInputFile, FileMode.Open, FileAccess.Read);
            FileStream fsOutputFile = new FileStream(pstrOutputFile, FileMode.OpenOrCreate, FileAccess.Write);

            //Truncate Output file
            fsOutputFile.SetLength(0);

            //Get Algorithm Object
            SymmetricAlgorithm objAlgorithm = CryptoHelper.GetSymmetricAlgorithmObject(poAlgorithmType);

            //Create stream for decryption
            CryptoStream cs = new CryptoStream(fsInputFile, objAlgorithm.CreateDecryptor(abKey, abIV), CryptoStreamMode.Read);

            //Decrypt the input file and write its bytes to the output file
            cs.CopyTo(fsOutputFile);

            //Close All the files
            cs.Close();
            fsInputFile.Close();
            fsOutputFile.Close();

            return true;
        }
        #endregion File Decryption
        #endregion Encryption

        #region Hashing (One Way Encryption)
        public static string CRC32_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.CRC32);
        }

        public static string MD5_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.MD5);
        }

        public static string SHA1_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.SHA1);
        }

        public static string SHA256_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.SHA256);
        }

        public static string SHA384_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.SHA384);
        }

        public static string SHA512_GetHashValue(string pstrPlainText)
        {
            return GetHashValueFromText(pstrPlainText, HashAlgorithmType.SHA512);
        }

        private static string GetHashValueFromText(string pstrPlainText, HashAlgorithmType poAlgorithmType)
        {
            //Convert plaintext to binary data format
            byte[] abPlainData = Encoding.UTF8.GetBytes(pstrPlainText);

            //Get the hash value
            byte[] abHashValue = GetHashValue(abPlainData, poAlgorithmType);

            //Return the Hash Value in Base64 encoding
            return Convert.ToBase64String(abHashValue);
        }

        private static byte[] GetHashValue(byte[] pabPlainData, HashAlgorithmType poAlgorithmType)
        {
            //Get the instance of HashAlgorithmobject
            HashAlgorithm objAlgorithm = CryptoHelper.GetHashAlgorithmObject(poAlgorithmType);

            //Call the ComputeHash
            byte[] abHashValue = objAlgorithm.ComputeHash(pabPlainData);

            //return the HashValue
            return abHashValue;
        }

        public static string CRC32_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.CRC32);
        }

        public static string MD5_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.MD5);
        }

        public static string SHA1_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.SHA1);
        }

        public static string SHA256_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.SHA256);
        }

        public static string SHA384_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.SHA384);
        }

        public static string SHA512_GetHashValueFromFile(string pstrFileName)
        {
            return GetHashValueFromFile(pstrFileName, HashAlgorithmType.SHA512);
        }

        private static string GetHashValueFromFile(string pstrFileName, HashAlgorithmType poAlgorithmType)
        {
            //Compute Hash value for the data in teh file
            byte[] abHashValue;

            //Open the File
            using (FileStream fs = new FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                //Compute hash of the file contents
                abHashValue = GetHashValue(fs, poAlgorithmType);
            }


            //Return the Hash Value in Base64 encoding
            return Convert.ToBase64String(abHashValue);
        }

        private static byte[] GetHashValue(FileStream poFileStream, HashAlgorithmType poAlgorithmType)
        {
            //Get the instance of HashAlgorithmobject
            HashAlgorithm objAlgorithm = CryptoHelper.GetHashAlgorithmObject(poAlgorithmType);

            //Call the ComputeHash
            byte[] abHashValue = objAlgorithm.ComputeHash(poFileStream);

            //return the HashValue
            return abHashValue;
        }
        #endregion Hashing (One Way Encryption)
    }
}
