/*
 * Runs HyPrivateServerRemover.exe in two cases: with the local service started as a child process,
 * where its request must succeed and the service must then exit, and with nothing listening, where
 * it must print a request error.
 */
using Xunit;

namespace Console.Tests
{
    // Both tests use the fixed port 127.0.0.1:11535 of the code; as one class they never run in parallel.
    public class HyPrivateServerRemoverTests : ProgramRun
    {
        [Fact]
        public void StopsTheLocalService()
        {
            using (var service = Start("LocalService.exe"))
            {
                try
                {
                    // The service's first output line is read before the remover runs, so the
                    // request is sent only after the service reports that it is listening.
                    Assert.StartsWith("Local service listening", service.StandardOutput.ReadLine());

                    Assert.Contains("Request succeeded with status code: OK", Run("HyPrivateServerRemover.exe"));
                    Assert.True(service.WaitForExit(10000), "the local service did not stop");
                }
                finally
                {
                    if (!service.HasExited)
                        service.Kill();
                }
            }
        }

        [Fact]
        public void ReportsRequestErrorWhenNothingListens()
        {
            Assert.Contains("Request error: ", Run("HyPrivateServerRemover.exe"));
        }
    }
}
