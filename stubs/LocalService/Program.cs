// Stand-in for the add-ins' local model service (the loopback service on port 11535 that
// HyPrivateServerRemover stops). It listens on 127.0.0.1 only; the port comes from the
// command line (default 11535). Besides /stop_service it answers the model endpoints that
// CyroTra's PrivateDeployAPI and AddPlatformModels call, from the small model list it holds, and
// the conversation endpoints UserManager calls for a local or API-key model, as the cloud
// stand-in does (the linked ../CloudService/Conversations.cs). Each request runs on its own task,
// so a stop is answered while a reply streams.
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static CloudService.Conversations;

namespace LocalService
{
    class Program
    {
        /// <summary>
        /// The platforms (id, name, title) and their models that this service offers.
        /// </summary>
        static readonly (int Id, string Name, string Title, string[] Models)[] Platforms =
        {
            (1, "openai-compatible", "OpenAI compatible", new[] { "chat-small", "chat-large" }),
            (2, "local-llm", "Local LLM", new[] { "local-7b" }),
        };

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 11535;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Local service listening on 127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string path = ctx.Request.Url.AbsolutePath;
                Console.WriteLine(ctx.Request.HttpMethod + " " + path);
                if (path == "/stop_service")
                {
                    Reply(ctx, 200, new JObject { ["code"] = 0, ["message"] = "service stopped" });
                    break;
                }
                Task.Run(() => Handle(ctx, path));
            }
            listener.Stop();
            Console.WriteLine("Local service stopped");
            // Under load, Mono at times keeps the process alive well after Main returns, so the
            // service ends itself.
            Environment.Exit(0);
        }

        static void Handle(HttpListenerContext ctx, string path)
        {
            try
            {
                switch (path)
                {
                    case "/get_model_name_list":
                        int.TryParse(ctx.Request.QueryString["platform_id"], out int platformId);
                        Ok(ctx, new JObject { ["models"] = ModelNames(platformId) });
                        break;
                    case "/get_llm_models_config":
                        Ok(ctx, ModelsConfig());
                        break;
                    case "/get_model_name_list_with_auth":
                        JObject req;
                        try { req = ReadJson(ctx); } catch (JsonException) { req = new JObject(); }
                        if (string.IsNullOrEmpty((string)req["api_key"]))
                        {
                            Error(ctx, "ErrCodeInvalidAuth", "api_key is required");
                            break;
                        }
                        Ok(ctx, new JObject { ["models"] = ModelNames((int?)req["base_platform_id"] ?? 0) });
                        break;
                    default:
                        if (!CloudService.Conversations.Handle(ctx, path))
                        {
                            Reply(ctx, 404, new JObject { ["code"] = 404, ["message"] = "not found" });
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try { Reply(ctx, 500, new JObject { ["code"] = "ErrCodeUnknown", ["msg"] = ex.Message }); } catch (Exception) { }
            }
        }

        static JArray ModelNames(int platformId)
        {
            return new JArray(Platforms.Where(p => p.Id == platformId).SelectMany(p => p.Models));
        }

        /// <summary>
        /// The held list in the shape of CyroTra's LLMModelsConfigModel.
        /// </summary>
        static JObject ModelsConfig()
        {
            var platforms = new JObject();
            var models = new JObject();
            foreach (var p in Platforms)
            {
                platforms[p.Id.ToString()] = new JObject { ["id"] = p.Id, ["name"] = p.Name, ["title"] = p.Title, ["default_model"] = p.Models[0] };
                var platformModels = new JObject();
                foreach (string m in p.Models)
                {
                    platformModels[m] = new JObject { ["id"] = m, ["model_type"] = "chat", ["access_methods"] = new JArray(p.Id == 2 ? "local-llm" : "local-apikey"), ["name"] = m, ["display_name"] = m, ["platform_id"] = p.Id, ["request_token_limit"] = 8192, ["response_token_limit"] = 4096, ["api_key_required"] = p.Id != 2 };
                }
                models[p.Name] = platformModels;
            }
            var defaults = new JObject();
            for (int i = 0; i < Platforms.Length; i++)
            {
                defaults[(i + 1).ToString()] = Platforms[i].Name + "/" + Platforms[i].Models[0];
            }
            return new JObject { ["platforms"] = platforms, ["models"] = models, ["defaults"] = defaults };
        }
    }
}
