/*
 * Helpers for COM interop with Office hosts. One releases a COM wrapper and then waits for pending
 * finalizers. The other deletes an add-in's recorded load time from the current user's Office
 * registry. Both log exceptions to the console and swallow them.
 */
using System;
using Microsoft.Win32;

namespace CyroTra;

public static class OfficeCommon
{
    public static int BrandColor6 = 0xFA584A;

    /// <summary>
    /// Setting obj to null clears only this parameter, not the caller's variable.
    /// GC.WaitForPendingFinalizers blocks the calling thread until queued finalizers have run.
    /// </summary>
    public static void ReleaseCOMObject(object obj)
    {
        try
        {
            if (obj != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }

            GC.WaitForPendingFinalizers();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// With OfficeVersion V and hostName H, the key opened is
    /// Software\Microsoft\Office\V\H\AddInLoadTimes. A missing key makes OpenSubKey return null,
    /// and a missing value is ignored because throwOnMissingValue is false.
    /// </summary>
    public static void DeleteAddinRegLastLoadTime(string OfficeVersion, string hostName, string addinName)
    {
        try
        {
            var addinLoadTimeRegPath =
                @"Software\Microsoft\Office\" + OfficeVersion + "\\" + hostName + "\\AddInLoadTimes";
            using var unSetKey = Registry.CurrentUser.OpenSubKey(addinLoadTimeRegPath, true);
            unSetKey?.DeleteValue(addinName, false);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
}
