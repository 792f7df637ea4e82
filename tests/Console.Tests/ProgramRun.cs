using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// One program at a time: Mono's test host at times crashed while several test classes started
// and waited for child processes at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Console.Tests
{
    /// <summary>Starts a built program under mono with its own HOME and ProgramData in a temporary folder.</summary>
    public abstract class ProgramRun : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "console-tests-" + Guid.NewGuid().ToString("N"));

        protected string Home => Path.Combine(Root, "home");
        protected string ProgramData => Path.Combine(Root, "programdata");

        protected ProgramRun()
        {
            Directory.CreateDirectory(Home);
            Directory.CreateDirectory(ProgramData);
        }

        protected Process Start(string exe, string args = "")
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            info.EnvironmentVariables["ProgramData"] = ProgramData;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        protected string Run(string exe)
        {
            using (var p = Start(exe))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), exe + " did not exit");
                return output;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
