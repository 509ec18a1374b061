/*
 * Hands out one shared StringBuilder, cleared each time, and inserts a string after each
 * fixed-length run of characters.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace dortelor.tech
{
    public static class StaticStringBuilder
    {
        static StringBuilder _instance = new StringBuilder();
        
        public static StringBuilder Init() { _instance.Length = 0; return _instance; } // clear the string builder before handing it out
    }

    public static class StringManipulation
    {
        public static string SkipInsertion(string originalString, uint skip, string insertion)
        {
            // With skip 3 and "-", "abcdefg" becomes "abc-def-g", while "abcdef" becomes
            // "abc-def", since nothing is inserted at the end.
            return Regex.Replace(originalString, "(.{" + skip.ToString() + "})(?!$)", "$0" + insertion);
        }
    }
    
}
