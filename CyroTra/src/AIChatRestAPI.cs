using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace CyroTra
{
    public static class AIChatRestAPI
    {
        /// <summary>
        /// True when an HTTP server answers at the host, whatever the status code; false when
        /// nothing answers within the timeout.
        /// </summary>
        public static async Task<bool> IsServerAvailable(string serverHost, int timeoutSeconds = 5)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) })
                using (await client.GetAsync(serverHost))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
