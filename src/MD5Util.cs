/*
 * Hashes a byte array with MD5 and returns it as 32 lowercase hex characters, with BitConverter's
 * dashes removed.
 */
using System;
using System.Security.Cryptography;

public class MD5Util
{
    /// <summary>
    /// 文件内容的 md5，小写十六进制
    /// </summary>
    public static string BuildFileMd5(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }
    }
}
