using System.Security.Cryptography;
using UnityEngine;
using System.Text;

namespace ZendaTro
{
    public class Hash
    {
        public Hash()
        {
        }

        /// <summary>
        /// Output is lowercase hex with two characters per byte: 32 characters for MD5 and 40 for
        /// SHA-1. The text is hashed as UTF-8, so the result doesn't depend on the platform's
        /// default encoding.
        /// </summary>
        public static string HashString<T>(T HashAlgo, string input) where T: System.Security.Cryptography.HashAlgorithm
        {
            StringBuilder sb = new StringBuilder();

            byte[] hash = HashAlgo.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
            sb.Length = 0;
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));

            return sb.ToString();
        }
        /// <summary>
        /// Calculates the md5 hash of a given string
        /// </summary>
        public static string md5(string input)
        {
            return HashString(MD5.Create(), input);
        }
        /// <summary>
        /// Calculates the sha1 hash of a given string
        /// </summary>
        public static string sha1(string input)
        {
            return HashString(SHA1.Create(), input);
        }
    }
}
