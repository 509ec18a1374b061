/*
 * Turns a base64 hash string into a dotted version string for analytics. The decoded bytes are
 * read as a ulong, padded to sixteen digits with leading zeros and split into four groups of four
 * joined by dots. Null or empty input returns the default string unchanged.
 */
using System;
using System.Collections.Generic;

namespace ZendaTro
{
    public static class HashToVersion
    {
        public static string ConvertValue(string ZendaTroLibHash)
        {
            string analyticsHashValue = "0000.0000.0000.0000";

            if (!string.IsNullOrEmpty(ZendaTroLibHash))
            {
                int nLength = 16;
                byte[] temp = Convert.FromBase64String(ZendaTroLibHash);
                // Reads the first eight decoded bytes in the machine's byte order, so the input
                // must decode to at least eight bytes or this throws.
                ulong lngTemp = BitConverter.ToUInt64(temp, 0);
                analyticsHashValue = string.Format("{0}", lngTemp.ToString("D" + nLength));
                List<String> substrings = new List<string>();
                int sublength = 4;
                for (int i = 0; i < nLength; i += sublength)
                {
                    substrings.Add(analyticsHashValue.Substring(i, sublength));
                }
                analyticsHashValue = string.Join(".", substrings.ToArray());
            }

            return analyticsHashValue;
        }
    }
}
