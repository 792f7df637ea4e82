/*
 * Sends one HTTP GET to a local endpoint on port 11535 asking a service to stop, then prints the
 * outcome. A success status is followed by a three-second pause. Timeouts and request errors get
 * their own messages, and any other exception's message is printed by the outer handler.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HyPrivateServerRemover
{
    class Program
    {
        static async Task Main(string[] args)
        {
            Console.WriteLine("正在删除HyPrivateServer...");
            
            try
            {
                // If no response arrives within 30 seconds, the call throws TaskCanceledException,
                // which is caught below.
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    try 
                    {
                        HttpResponseMessage response = await client.GetAsync("http://127.0.0.1:11535/stop_service");
                        
                        if (response.IsSuccessStatusCode)
                        {
                            Console.WriteLine("Request succeeded with status code: " + response.StatusCode);
                            // Keeps the process open for three seconds before it exits.
                            await System.Threading.Tasks.Task.Delay(3000);
                        }
                        else
                        {
                            // A non-success status does not throw. It is only printed, and the
                            // program ends without the pause.
                            Console.WriteLine("Request failed with status code: " + response.StatusCode);
                        }
                    }
                    catch (TaskCanceledException ex)
                    {
                        Console.WriteLine("Request timed out: " + ex.Message);
                    }
                    catch (HttpRequestException ex)
                    {
                        Console.WriteLine("Request error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
