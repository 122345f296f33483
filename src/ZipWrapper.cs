/*
 * Extracts a zip, with an optional password, into a folder using SharpZipLib's FastZip. It reports
 * the result through an optional callback subclass on the calling thread. Any exception is logged
 * and reported as false instead of being thrown.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// zip 解压
/// </summary>
public class ZipWrapper
{
    public abstract class UnzipCallback
    {
        public virtual void OnFinished(bool result)
        {
        }
    }

    public static void UnzipFile(string zipFilePath, string outPath, string password, UnzipCallback callback)
    {
        bool result = true;
        try
        {
            FastZip zip = new FastZip();
            zip.Password = password;
            zip.ExtractZip(zipFilePath, outPath, null);
        }
        catch (Exception e)
        {
            Debug.LogError("解压错误:" + e.Message);
            result = false;
        }
        if (callback != null)
        {
            // Runs once after extraction ends or fails; a null callback means the result is only
            // visible in the log.
            callback.OnFinished(result);
        }
    }
}
