/*
 * Checks RemovePreVerTrash.exe against a registry and an application cache laid out as plain
 * folders under the temporary HOME, the form Mono's file-backed registry takes. Keys are written
 * as folders, some with a values.xml, before the run. After the run the tests assert which folders
 * and values are gone: those tied to the named .vsto files are removed, and those of Other.vsto
 * are kept.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Console.Tests
{
    public class RemovePreVerTrashTests : ProgramRun
    {
        /// <summary>
        /// Mono keeps the CurrentUser hive under HOME/.mono/registry with lower-case key folders,
        /// so every key path in these tests is written in lower case.
        /// </summary>
        string Reg => Path.Combine(Home, ".mono", "registry", "CurrentUser", "software", "microsoft");

        // Writes a key the way Mono's file-backed registry keeps it: a lower-case folder, its string
        // values (name, data pairs) in values.xml.
        void Key(string path, params string[] values)
        {
            string dir = Path.Combine(Reg, path);
            Directory.CreateDirectory(dir);
            // The values are read as name, data pairs, so an odd last entry is dropped by the
            // integer division: 3 values give one pair.
            if (values.Length > 0)
                File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + string.Concat(Enumerable.Range(0, values.Length / 2)
                    .Select(i => "<value name=\"" + values[2 * i] + "\" type=\"string\">" + values[2 * i + 1] + "</value>")) + "</values>");
        }

        bool Exists(string path) => Directory.Exists(Path.Combine(Reg, path));

        [Fact]
        public void RemovesNamedAddinRegistrationsAndKeepsOthers()
        {
            Key("office/word/addins/pellaria");
            Key("office/word/addins/other");
            Key("vsta/solutions/{s1}", "ApplicationID", "file:///C:/a/PellaRia.vsto");
            Key("vsta/solutions/{s2}", "ApplicationID", "file:///C:/a/Other.vsto");
            // Here the values are named by .vsto URL and hold a braced id, and {m1} and {m2} are
            // the subkeys named by that id; the GarroZa entry points at {m1}.
            Key("vsto/solutionmetadata", "file:///C:/a/GarroZa.vsto", "{M1}", "file:///C:/a/Other.vsto", "{M2}");
            Key("vsto/solutionmetadata/{m1}");
            Key("vsto/solutionmetadata/{m2}");
            Key("vsto/security/inclusion/{i1}", "Url", "file:///C:/a/HyPPTAI.vsto");
            Key("vsto/security/inclusion/{i2}", "Url", "file:///C:/a/Other.vsto");

            Run("RemovePreVerTrash.exe");

            Assert.False(Exists("office/word/addins/pellaria"));
            Assert.False(Exists("vsta/solutions/{s1}"));
            Assert.False(Exists("vsto/solutionmetadata/{m1}"));
            Assert.False(Exists("vsto/security/inclusion/{i1}"));
            Assert.True(Exists("office/word/addins/other"));
            Assert.True(Exists("vsta/solutions/{s2}"));
            Assert.True(Exists("vsto/solutionmetadata/{m2}"));
            Assert.True(Exists("vsto/security/inclusion/{i2}"));
            // Besides the removal of the {m1} subkey, the removed add-in's entry must be cut from
            // the parent key's values.xml while the Other.vsto entry stays.
            string metadata = File.ReadAllText(Path.Combine(Reg, "vsto/solutionmetadata/values.xml"));
            Assert.DoesNotContain("GarroZa.vsto", metadata);
            Assert.Contains("Other.vsto", metadata);
        }

        [Fact]
        public void RemovesCachedAddinFolder()
        {
            string apps = Path.Combine(Home, ".local", "share", "Apps", "2.0");
            // Only the CD folder holds a vsto_ entry, so CD alone is expected to go, and its
            // sibling EF under the same AB parent stays.
            Directory.CreateDirectory(Path.Combine(apps, "AB", "CD", "vsto_584acffc83842aa7_0001"));
            Directory.CreateDirectory(Path.Combine(apps, "AB", "EF"));

            Run("RemovePreVerTrash.exe");

            Assert.False(Directory.Exists(Path.Combine(apps, "AB", "CD")));
            Assert.True(Directory.Exists(Path.Combine(apps, "AB", "EF")));
        }
    }
}
