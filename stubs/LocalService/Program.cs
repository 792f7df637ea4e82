// Stand-in for the add-ins' local model service (the loopback service on port 11535 that
// 003_HyPrivateServerRemover stops). It listens on 127.0.0.1 only; the port comes from the
// command line (default 11535).
using System;
using System.Net;
using System.Text;

namespace LocalService
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 11535;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Local service listening on 127.0.0.1:" + port);
            bool running = true;
            while (running)
            {
                HttpListenerContext ctx = listener.GetContext();
                string path = ctx.Request.Url.AbsolutePath;
                Console.WriteLine(ctx.Request.HttpMethod + " " + path);
                int status = 200;
                string body;
                switch (path)
                {
                    case "/stop_service":
                        body = "{\"code\":0,\"message\":\"service stopped\"}";
                        running = false;
                        break;
                    default:
                        status = 404;
                        body = "{\"code\":404,\"message\":\"not found\"}";
                        break;
                }
                Reply(ctx, status, body);
            }
            listener.Stop();
            Console.WriteLine("Local service stopped");
        }

        static void Reply(HttpListenerContext ctx, int status, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
