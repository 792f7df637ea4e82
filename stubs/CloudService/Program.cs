// Stand-in for the add-ins' cloud service: the sign-in service (WeChat QR and Google OAuth logins)
// and the conversation backend that CyroTra.UserManager calls. It listens on 127.0.0.1 only; the
// port comes from the command line (default 11536). Replies are {code, msg, data}.
// - A login is confirmed by opening its auth_url (/login/confirm?rid=), as the person scanning the
//   QR code or clicking the OAuth link would; /api/v1/login/token then hands out its token.
// - The user info is kept per token.
// - The conversation endpoints are answered in Conversations.cs.
// - The worker config lists the Word ribbon's polish, proofread, translate and continue menu items.
// - The models config offers the cloud model and the local platforms the settings page lists.
// - Every VIP or paid right answers as not granted.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using static CloudService.Conversations;

namespace CloudService
{
    class Program
    {
        class Login
        {
            public volatile string Token = "";
        }

        static readonly ConcurrentDictionary<string, Login> Logins = new ConcurrentDictionary<string, Login>();
        static readonly ConcurrentDictionary<string, long> Users = new ConcurrentDictionary<string, long>();
        static long _NextUid = 100000;
        static string _BaseUrl;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 11536;
            _BaseUrl = "http://127.0.0.1:" + port;
            var listener = new HttpListener();
            listener.Prefixes.Add(_BaseUrl + "/");
            listener.Start();
            Console.WriteLine("Cloud service listening on 127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                Task.Run(() => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            Console.WriteLine(ctx.Request.HttpMethod + " " + path);
            try
            {
                switch (path)
                {
                    case "/api/v1/login/wechat/qrcode":
                    case "/api/v1/login/google/oauth":
                        {
                            string rid = Guid.NewGuid().ToString("N");
                            Logins[rid] = new Login();
                            Ok(ctx, new JObject { ["auth_url"] = _BaseUrl + "/login/confirm?rid=" + rid, ["rid"] = rid });
                        }
                        break;
                    case "/login/confirm":
                        ConfirmLogin(ctx);
                        break;
                    case "/api/v1/login/token":
                        WaitToken(ctx);
                        break;
                    case "/api/v1/llm/models_config":
                        Ok(ctx, ModelsConfig());
                        break;
                    case "/api/v1/llm/check_provider_url":
                        CheckProviderUrl(ctx);
                        break;
                    default:
                        HandleSignedIn(ctx, path);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                try { Reply(ctx, 500, new JObject { ["code"] = "ErrCodeUnknown", ["msg"] = ex.Message }); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The endpoints that need the token of a confirmed login.
        /// </summary>
        static void HandleSignedIn(HttpListenerContext ctx, string path)
        {
            string auth = ctx.Request.Headers["Authorization"] ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring("Bearer ".Length) : "";
            if (!Users.TryGetValue(token, out long uidShow))
            {
                if (path.StartsWith("/api/v1/"))
                {
                    Error(ctx, "ErrCodeInvalidAuth", "invalid or missing token");
                }
                else
                {
                    Reply(ctx, 404, new JObject { ["code"] = "ErrCodeUnknown", ["msg"] = "not found" });
                }
                return;
            }
            switch (path)
            {
                case "/api/v1/user/info":
                    Ok(ctx, new JObject { ["uid_show"] = uidShow });
                    break;
                case "/api/v1/worker/config":
                    Ok(ctx, new JObject { ["instruction_set"] = new JArray(), ["word_navfunc_items"] = WordNavItems(), ["deep_connect_reserved_token_size"] = 3072 });
                    break;
                case "/api/v1/vip/rights/cloud_apikey_accelerate":
                    Ok(ctx, new JObject { ["right_id"] = "CloudAPIKEYAccelerate", ["right_name"] = "Cloud API key accelerate", ["status"] = "UnActive", ["expiration_time"] = 0 });
                    break;
                case "/api/v1/vip/rights/cloud_apikey_accelerate/models":
                    Ok(ctx, new JObject { ["models"] = new JArray() });
                    break;
                default:
                    if (!Conversations.Handle(ctx, path))
                    {
                        Reply(ctx, 404, new JObject { ["code"] = "ErrCodeUnknown", ["msg"] = "not found" });
                    }
                    break;
            }
        }

        static void ConfirmLogin(HttpListenerContext ctx)
        {
            string rid = ctx.Request.QueryString["rid"] ?? "";
            if (!Logins.TryGetValue(rid, out var login))
            {
                ReplyText(ctx, 404, "Unknown login request.");
                return;
            }
            if (login.Token == "")
            {
                string token = Guid.NewGuid().ToString("N");
                Users[token] = Interlocked.Increment(ref _NextUid);
                login.Token = token;
            }
            ReplyText(ctx, 200, "Login confirmed. You can return to the add-in.");
        }

        /// <summary>
        /// Holds the poll up to 5 seconds for the confirmation; an empty access_token means
        /// "not yet".
        /// </summary>
        static void WaitToken(HttpListenerContext ctx)
        {
            string rid = ctx.Request.QueryString["rid"] ?? "";
            if (!Logins.TryGetValue(rid, out var login))
            {
                Error(ctx, "ErrCodeInvalidAuth", "unknown login request");
                return;
            }
            for (int i = 0; i < 50 && login.Token == ""; i++)
            {
                Thread.Sleep(100);
            }
            string token = login.Token;
            if (token != "")
            {
                Logins.TryRemove(rid, out _);
            }
            Ok(ctx, new JObject { ["token_type"] = "Bearer", ["access_token"] = token, ["refresh_token"] = "", ["access_token_expires"] = "" });
        }

        static void CheckProviderUrl(HttpListenerContext ctx)
        {
            string url = (ctx.Request.QueryString["url"] ?? "").TrimEnd('/');
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                Error(ctx, "InvalidArgType", "url must start with http:// or https://");
                return;
            }
            string baseUrl = url;
            foreach (string suffix in new[] { "/v1/chat/completions", "/v1/chat", "/v1/models", "/v1" })
            {
                if (url.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    baseUrl = url.Substring(0, url.Length - suffix.Length);
                    break;
                }
            }
            Ok(ctx, new JObject { ["platform_id"] = 1, ["base_url"] = baseUrl, ["endpoint_list_models"] = "/v1/models", ["endpoint_chat_completion"] = "/v1/chat/completions" });
        }

        /// <summary>
        /// The platforms and models offered (CyroTra's LLMPlatformsModelsDefines): one cloud
        /// platform with one model, the default of channel 1, and the local platforms of the
        /// local service, whose chats run there: local-llm, and an API-key platform whose models
        /// need an api_key.
        /// </summary>
        static JObject ModelsConfig()
        {
            var platforms = new JObject
            {
                ["1"] = Platform(1, "cloud-echo", "Cloud echo", "cloud", false, "echo-chat"),
                ["2"] = Platform(2, "local-llm", "Local LLM", "local-llm", false, "local-7b"),
                ["3"] = Platform(3, "openai-compatible", "OpenAI compatible", "local-apikey", true, "chat-small", "chat-large"),
            };
            return new JObject { ["platforms"] = platforms, ["defaults"] = new JObject { ["1"] = "cloud-echo/echo-chat" } };
        }

        /// <summary>The Word nav menus' built-in items, under the keys OfficeWordService reads.</summary>
        static JObject WordNavItems()
        {
            JArray Items(params string[] namesAndPrompts) => new JArray(Enumerable.Range(0, namesAndPrompts.Length / 2).Select(i =>
                new JObject { ["name"] = namesAndPrompts[2 * i], ["custom_prompt"] = namesAndPrompts[2 * i + 1], ["func_type"] = "System" }));
            return new JObject
            {
                ["word_nav_polish"] = Items("Formal", "Polish the text in a formal tone.", "Concise", "Polish the text and make it shorter.", "Fluent", "Polish the text so that it reads smoothly."),
                ["word_nav_proofread"] = Items("Typos", "Proofread the text for typos.", "Grammar", "Proofread the text for grammar and punctuation."),
                ["word_nav_translate"] = Items("To English", "Translate the text into English.", "To Chinese", "Translate the text into Chinese."),
                ["word_nav_continue_writting"] = Items("One paragraph", "Continue the text with one paragraph.", "Two paragraphs", "Continue the text with two paragraphs."),
            };
        }

        static JObject Platform(int id, string name, string title, string accessMethod, bool apiKeyRequired, params string[] models)
        {
            var access = new JObject
            {
                ["platform_id"] = id,
                ["title"] = title,
                ["access_method"] = accessMethod,
                ["default_model_id"] = models[0],
                ["required_fields"] = apiKeyRequired ? new JArray("api_key") : new JArray(),
                ["models"] = new JArray(models.Select(m => new JObject { ["id"] = m, ["title"] = m, ["model_type"] = "chat", ["request_token_limit"] = 8192 }))
            };
            return new JObject { ["id"] = id, ["name"] = name, ["access_methods"] = new JObject { [accessMethod] = access } };
        }

        static void ReplyText(HttpListenerContext ctx, int status, string text)
        {
            Send(ctx, status, "text/plain; charset=utf-8", text);
        }
    }
}
