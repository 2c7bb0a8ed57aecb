namespace Fenberia.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;

    public static class FileHashValidator
    {
        /// <summary>
        /// True when the file at the key exists and its MD5, as hex, is the value, ignoring case.
        /// </summary>
        public static bool ValidateFileHashes(KeyValuePair<string, string> fileHash)
        {
            if (!File.Exists(fileHash.Key))
            {
                return false;
            }

            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fileHash.Key))
            {
                var hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, fileHash.Value, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
