/*
 * Computes MD5 digests of strings, byte arrays or streams as lowercase hexadecimal text, and
 * checks inputs against an expected digest. The string overload funnels into the byte-array Get.
 * Every Verify recomputes through the matching Get and compares the two texts case-insensitively.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// MD5 加密
/// </summary>
public static class MD5Hash
{
    /// <summary>
    /// 从字符串创建hash，返回MD5编码的结果
    /// </summary>
    public static string Get(string input)
    {
        // Encoding.Default depends on the runtime and platform, so a string with non-ASCII
        // characters may give different bytes, and a different hash, on different machines.
        return Get(System.Text.Encoding.Default.GetBytes(input));
    }
    
    /// <summary>
    /// 从byte数组创建hash，返回MD5编码的结果
    /// </summary>
    public static string Get(byte[] input)
    {
        using (MD5 md5 = MD5.Create())
        {
            var inputHash = md5.ComputeHash(input);
            var sBuilder = new StringBuilder();
            foreach (var item in inputHash)
            {
                // "x2" writes each byte as two lowercase hex digits, so byte 10 becomes "0a" and
                // the 16-byte digest becomes a 32-character string.
                sBuilder.Append(item.ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }

    /// <summary>
    /// 从文件数据流创建hash，返回MD5编码的结果
    /// </summary>
    public static string Get(Stream stream)
    {
        using (MD5 md5 = MD5.Create())
        {
            // Reads from the stream's current position to its end, and leaves the stream at its
            // end.
            var inputHash = md5.ComputeHash(stream);
            var sBuilder = new StringBuilder();
            foreach (var item in inputHash)
            {
                sBuilder.Append(item.ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }

    /// <summary>
    /// 根据字符串和哈希值判断MD5是否相等
    /// </summary>
    public static bool Verify(string input, string hash)
    {
        string hashOfInput = Get(input);
        // The ordinal ignore-case comparison lets an expected hash written in uppercase match the
        // lowercase output.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        return comparer.Compare(hashOfInput, hash) == 0;
        
    }

    /// <summary>
    /// 根据字符数组和哈希值判断MD5是否相等
    /// </summary>
    public static bool Verify(byte[] input, string hash)
    {
        string hashOfInput = Get(input);
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        return comparer.Compare(hashOfInput, hash) == 0;
    }

    /// <summary>
    /// 根据数据流和哈希值判断MD5是否相等
    /// </summary>
    public static bool Verify(Stream input, string hash)
    {
        string hashOfInput = Get(input);
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        return comparer.Compare(hashOfInput, hash) == 0;
    }
}
