using System.Diagnostics;

namespace Utility
{
    /// <summary>
    /// Symmetric algorithm type.
    /// </summary>
    public enum SymmetricAlgorithmType
    {
        /// <summary>
        /// DES symmetric algorithm.
        /// </summary>
        DES,
        /// <summary>
        /// Triple-DES symmetric algorithm.
        /// </summary>
        TripleDES,
        /// <summary>
        /// RC2 symmetric algorithm.
        /// </summary>
        RC2,
        /// <summary>
        /// Rijndael symmetric algorithm.
        /// </summary>
        Rijndael,
        /// <summary>
        /// AES symmetric algorithm.
        /// </summary>
        AES,
    }

    /// <summary>
    /// Hash algorithmn type.
    /// </summary>
    public enum HashAlgorithmType
    {
        /// <summary>
        /// CRC32 checksum algorithm.
        /// </summary>
        CRC32,
        /// <summary>
        /// MD5 hash algorithm.
        /// </summary>
        MD5,
        /// <summary>
        /// SHA1 hash algorithm.
        /// </summary>
        SHA1,
        /// <summary>
        /// SHA256 hash algorithm.
        /// </summary>
        SHA256,
        /// <summary>
        /// SHA384 hash algorithm.
        /// </summary>
        SHA384,
        /// <summary>
        /// SHA512 hash algorithm.
        /// </summary>
        SHA512
    }

    /// <summary>
    /// Logging levels.
    /// </summary>
    public enum LoggingLevel
    {

        /// <summary>
        /// FATAL - Logs Fatal, System names, Error, Warning and Information messages.
        /// </summary>
        Fatal = 1,

        /// <summary>
        /// ERROR - Logs System names, Error, Warning and Information messages.
        /// </summary>
        Errors = 2,

        /// <summary>
        /// WARNING - Logs Warning and Information messages.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// INFO - Logs Information messages.
        /// </summary>
        ImportantMessages = 4,

        /// <summary>
        /// INFO - Logs Information messages.
        /// </summary>
        Information = 5,

        /// <summary>
        /// DEBUG - Needed for debugging.
        /// </summary>
        Debug = 6,

        // Names the callers log with; Helper.WriteToLogFile always writes Fatal, Errors, Warning,
        // Error, ERROR, Critical, Mandatory and Exception, the rest only with detailed logging on.
        Error = 7,
        ERROR = 8,
        Critical = 9,
        Mandatory = 10,
        Exception = 11,
        Level3 = 12,
        Level4 = 13,
        Info = 14,
        DEBUG = 15,
        EndUser = 16,
        Stage = 17,
        All = 18,
        Detail = 19,
        Verbose = 20
    }
}
