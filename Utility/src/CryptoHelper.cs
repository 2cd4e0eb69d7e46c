/*
 * Creates .NET symmetric and hash algorithm objects from the two enum values, converts between
 * byte arrays and hex strings, and supplies a CRC32 built on the HashAlgorithm model, so
 * GetHashAlgorithmObject returns it like the framework hashes. CRC32 builds its lookup table once
 * per type. Each HashCore call folds bytes into a running value, which Initialize resets and
 * HashFinal turns into four big-endian bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
    /// <summary>
    /// Algorithm objects and hex conversions for Crypto and CryptoOracleCompliant.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Each call returns a new object that the caller owns and should dispose. RijndaelManaged
        /// allows block sizes other than 128 bits, while AesManaged does not.
        /// </summary>
        public static SymmetricAlgorithm GetSymmetricAlgorithmObject(SymmetricAlgorithmType penmAlgorithmType)
        {
            switch (penmAlgorithmType)
            {
                case SymmetricAlgorithmType.DES:
                    return new DESCryptoServiceProvider();
                case SymmetricAlgorithmType.TripleDES:
                    return new TripleDESCryptoServiceProvider();
                case SymmetricAlgorithmType.RC2:
                    return new RC2CryptoServiceProvider();
                case SymmetricAlgorithmType.Rijndael:
                    return new RijndaelManaged();
                case SymmetricAlgorithmType.AES:
                    return new AesManaged();
                default:
                    // Reached only by a value outside the enum, such as a cast integer.
                    throw new ArgumentOutOfRangeException("penmAlgorithmType");
            }
        }

        public static HashAlgorithm GetHashAlgorithmObject(HashAlgorithmType penmAlgorithmType)
        {
            switch (penmAlgorithmType)
            {
                case HashAlgorithmType.CRC32:
                    return new CRC32();
                case HashAlgorithmType.MD5:
                    return new MD5CryptoServiceProvider();
                case HashAlgorithmType.SHA1:
                    return new SHA1Managed();
                case HashAlgorithmType.SHA256:
                    return new SHA256Managed();
                case HashAlgorithmType.SHA384:
                    return new SHA384Managed();
                case HashAlgorithmType.SHA512:
                    return new SHA512Managed();
                default:
                    throw new ArgumentOutOfRangeException("penmAlgorithmType");
            }
        }

        /// <summary>
        /// "0A1B..." to bytes.
        /// </summary>
        public static byte[] GetBytesFromHexString(string pstrHex)
        {
            // Each byte takes two chars, so an odd length drops the last char: "0A1" gives one
            // byte, 0x0A. Lower-case digits are accepted, and a non-hex pair makes Convert.ToByte
            // throw FormatException.
            byte[] abData = new byte[pstrHex.Length / 2];
            for (int lintIndex = 0; lintIndex < abData.Length; lintIndex++)
            {
                abData[lintIndex] = Convert.ToByte(pstrHex.Substring(lintIndex * 2, 2), 16);
            }
            return abData;
        }

        /// <summary>
        /// Bytes to "0A1B..." (upper case).
        /// </summary>
        public static string GetHexString(byte[] pabData)
        {
            StringBuilder lobjHex = new StringBuilder(pabData.Length * 2);
            foreach (byte lbytValue in pabData)
            {
                // X2 pads to two upper-case digits, so 10 becomes "0A" and the output is always
                // twice the input length.
                lobjHex.Append(lbytValue.ToString("X2"));
            }
            return lobjHex.ToString();
        }
    }

    /// <summary>
    /// CRC32 checksum (IEEE 802.3 polynomial) as a HashAlgorithm; the hash is big-endian.
    /// </summary>
    public class CRC32 : HashAlgorithm
    {
        private static readonly uint[] mauiTable = CreateTable();
        private uint muiCrc;

        public CRC32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        private static uint[] CreateTable()
        {
            uint[] auiTable = new uint[256];
            for (uint luiIndex = 0; luiIndex < 256; luiIndex++)
            {
                uint luiValue = luiIndex;
                for (int lintBit = 0; lintBit < 8; lintBit++)
                {
                    // 0xEDB88320 is the bit-reversed IEEE polynomial, which matches processing
                    // each byte least significant bit first.
                    luiValue = (luiValue & 1) != 0 ? (0xEDB88320u ^ (luiValue >> 1)) : (luiValue >> 1);
                }
                auiTable[luiIndex] = luiValue;
            }
            return auiTable;
        }

        public override void Initialize()
        {
            // The running value starts at all ones; the constructor calls this so the first hash
            // starts from it.
            muiCrc = 0xFFFFFFFFu;
        }

        protected override void HashCore(byte[] pabArray, int pintStart, int pintSize)
        {
            for (int lintIndex = pintStart; lintIndex < pintStart + pintSize; lintIndex++)
            {
                // The low byte of the running value, XORed with the data byte, picks a table
                // entry; the value then shifts right 8 and is XORed with that entry.
                muiCrc = mauiTable[(muiCrc ^ pabArray[lintIndex]) & 0xFF] ^ (muiCrc >> 8);
            }
        }

        protected override byte[] HashFinal()
        {
            uint luiHash = muiCrc ^ 0xFFFFFFFFu;
            // The standard check value for the ASCII text 123456789 is 0xCBF43926, returned here
            // as CB F4 39 26.
            return new byte[] { (byte)(luiHash >> 24), (byte)(luiHash >> 16), (byte)(luiHash >> 8), (byte)luiHash };
        }
    }
}
