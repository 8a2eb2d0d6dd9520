/*
 * Computes SHA-256 digests of files or byte arrays as lowercase hex and compares hash strings
 * loosely. Manifest hashes written in upper case or with surrounding spaces therefore still match
 * computed ones.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CyriBex.AutoUpdate
{
    /// <summary>
    /// 哈希工具，用于文件完整性校验。
    /// </summary>
    public static class HashUtil
    {
        private static readonly char[] HexChars = "0123456789abcdef".ToCharArray();

        public static string Sha256(string filePath)
        {
            // FileShare.Read lets the file be hashed while other readers hold it open.
            using (var sha = SHA256.Create())
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return BytesToHex(sha.ComputeHash(fs));
            }
        }

        public static string Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return BytesToHex(sha.ComputeHash(data));
            }
        }

        /// <summary>忽略大小写与首尾空白比较两个哈希，任一为空时返回 false。</summary>
        public static bool EqualsHash(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return false;
            return string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static string BytesToHex(byte[] bytes)
        {
            var c = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int v = bytes[i] & 0xFF;
                // Each byte yields two characters, high nibble first: 0xAB gives 'a' then 'b', so
                // a 32-byte digest becomes 64 characters.
                c[i * 2] = HexChars[v >> 4];
                c[i * 2 + 1] = HexChars[v & 0x0F];
            }
            return new string(c);
        }
    }
}
