// Stand-in for VSTOInstaller.exe of the VSTO runtime (microsoft shared\VSTO\10.0), which can't be
// had here. Given /i or /u (optionally /s) and a .vsto path laid out as <root>\<host>\<name>.vsto,
// it registers or removes HKCU\Software\Microsoft\Office\<host>\Addins\<name>, the installer's
// effect that OfficeAddInstaller's core checks. Its file version passes the core's minimum-version check.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

[assembly: AssemblyFileVersion("10.0.60910.0")]

namespace VSTOInstaller
{
    class Program
    {
        static int Main(string[] args)
        {
            bool install = args.Contains("/i"), uninstall = args.Contains("/u");
            string vsto = args.LastOrDefault(a => a.EndsWith(".vsto", StringComparison.OrdinalIgnoreCase));
            if (vsto == null || install == uninstall)
            {
                Console.Error.WriteLine("usage: VSTOInstaller [/s] /i|/u <file.vsto>");
                return 1;
            }
            string[] parts = vsto.Split('\\', '/');
            string host = parts[parts.Length - 2], name = Path.GetFileNameWithoutExtension(parts[parts.Length - 1]);
            string key = @"Software\Microsoft\Office\" + host + @"\Addins\" + name;
            if (uninstall)
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
            else
            {
                if (!File.Exists(vsto))
                {
                    Console.Error.WriteLine("VSTOInstaller: file not found: " + vsto);
                    return 1;
                }
                using (RegistryKey addin = Registry.CurrentUser.CreateSubKey(key))
                {
                    addin.SetValue("FriendlyName", name);
                    addin.SetValue("Manifest", vsto + "|vstolocal");
                    addin.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                }
            }
            Console.WriteLine("VSTOInstaller " + (install ? "/i " : "/u ") + host + " " + name);
            return 0;
        }
    }
}
