/*
 * Removes the current user's leftover registration of earlier add-in versions. It clears the Word
 * and Excel add-in keys, the VSTA solution entries, the VSTO solution metadata and the trust
 * inclusion entries, then a folder in the per-user Apps\2.0 cache. Each step opens its own HKCU
 * paths and catches its own exceptions, so a failure in one step does not stop the later ones.
 * Entries are matched by substring against three fixed .vsto manifest names.
 */
using System;
using Microsoft.Win32;

namespace RemovePreVerTrash
{
    class Program
    {

        static void Main(string[] args)
        {
            System.Console.WriteLine("OfficeAI addin Remove Pre-Ver Trash is running...");
            DeleteVSTORegistryKey("Word", "PellaRia");
            DeleteVSTORegistryKey("Excel", "GarroZa");
            DeleteVSTOSolutionKeys();
            DeleteVSTOSolutionMetaKeys();
            DeleteVSTOTrustKeys();
            DeleteLocalAppDataApps();
            System.Console.WriteLine("OfficeAI addin Remove Pre-Ver Trash is finished.");
        }

        /// <summary>
        /// Walks every directory below LocalApplicationData\Apps\2.0 and deletes the parent of the
        /// first matching folder, then stops; at most one tree is removed per run.
        /// </summary>
        static void DeleteLocalAppDataApps()
        {
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Apps\2.0";
            if (!System.IO.Directory.Exists(path)) 
                return;
            foreach (var folder in System.IO.Directory.GetDirectories(path, "*", System.IO.SearchOption.AllDirectories))
            {
                // A match must contain the fixed vsto_ token and must not end in \Data, so the
                // deleted parent always comes from a non-Data match.
                if (!folder.EndsWith(@"\Data") && folder.Contains("vsto_584acffc83842aa7"))
                {
                    String parent = System.IO.Path.GetDirectoryName(folder);
                    try
                    {
                        // GetDirectories has already returned the full array, so deleting here
                        // does not disturb the loop. Failures such as locked files are ignored,
                        // and the loop still ends at the break.
                        System.IO.Directory.Delete(parent, true);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the Url value of each child of the Inclusion key, using an empty string if it is
        /// absent. It deletes that whole child tree when the URL contains one of the three manifest
        /// names.
        /// </summary>
        static void DeleteVSTOTrustKeys()
        {
            try
            {
                string rootPath = @"Software\Microsoft\VSTO\Security\Inclusion";
                var subKeys = Registry.CurrentUser.OpenSubKey(rootPath)?.GetSubKeyNames();
                if (subKeys == null) 
                    return;
                foreach (var subKey in subKeys)
                {
                    String path = rootPath + @"\" + subKey;
                    String value = Registry.CurrentUser.OpenSubKey(path)?.GetValue("Url", "")?.ToString();
                    if (value.Contains("PellaRia.vsto") || value.Contains("GarroZa.vsto") || value.Contains("HyPPTAI.vsto")) 
                        Registry.CurrentUser.DeleteSubKeyTree(path);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Same scan as the trust entries, but under VSTA\Solutions, matching on the ApplicationID
        /// value instead of Url.
        /// </summary>
        static void DeleteVSTOSolutionKeys()
        {
            try
            {
                string rootPath = @"Software\Microsoft\VSTA\Solutions";
                var subKeys = Registry.CurrentUser.OpenSubKey(rootPath)?.GetSubKeyNames();
                if (subKeys == null) 
                    return;
                foreach (var subKey in subKeys)
                {
                    String path = rootPath + @"\" + subKey;
                    String value = Registry.CurrentUser.OpenSubKey(path)?.GetValue("ApplicationID", "")?.ToString();
                    if (value.Contains("PellaRia.vsto") || value.Contains("GarroZa.vsto") || value.Contains("HyPPTAI.vsto")) 
                        Registry.CurrentUser.DeleteSubKeyTree(path);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Here the value names carry the manifest name, and each value's data names a subkey under
        /// the same root. Both the value and that subkey tree are removed, so the key is opened
        /// writable.
        /// </summary>
        static void DeleteVSTOSolutionMetaKeys()
        {
            try
            {
                string rootPath = @"SOFTWARE\Microsoft\VSTO\SolutionMetadata";
                using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(rootPath, true))
                {
                    if (key == null) 
                        return;
                    // GetValueNames returns an array, so deleting values inside the loop does not
                    // affect the iteration.
                    foreach (var valueName in key.GetValueNames())
                    {
                        string value = key.GetValue(valueName, "")?.ToString();
                        if (valueName.Contains("PellaRia.vsto") || valueName.Contains("GarroZa.vsto") || valueName.Contains("HyPPTAI.vsto"))
                        {
                            key.DeleteValue(valueName);
                            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(rootPath + @"\" + value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Removes HKCU\Software\Microsoft\Office\&lt;AppName&gt;\Addins\&lt;KeyName&gt;. For
        /// example, AppName "Excel" gives a path ending in Office\Excel\Addins\&lt;KeyName&gt;.
        /// </summary>
        static void DeleteVSTORegistryKey(string AppName, string KeyName)
        {
            try
            {
                string keyroute = @"Software\Microsoft\Office\" + AppName + @"\Addins\" + KeyName;
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyroute, true);

                if (key != null)
                {
                    // DeleteSubKey, unlike DeleteSubKeyTree, throws if the key has child keys. Any
                    // exception is reported by application name only.
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(keyroute);
                    key.Close();
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine(AppName + " VSTO addin delete has exception.");
            }
        }
    }
}
