/*
 * Runs InitOfficeAIApp.exe with the temporary ProgramData and checks that config.settings is
 * created below it.
 */
using System.IO;
using Xunit;

namespace Console.Tests
{
    public class InitOfficeAIAppTests : ProgramRun
    {
        [Fact]
        public void CreatesConfigFileUnderProgramData()
        {
            Run("InitOfficeAIApp.exe");

            Assert.True(File.Exists(Path.Combine(ProgramData, "SymeZo", "OfficeAI", "config.settings")));
        }
    }
}
