// Stand-in for the add-ins' cloud service: the sign-in service (WeChat QR and Google OAuth logins)
// and the conversation backend that CyroTra.UserManager calls. It listens on 127.0.0.1 only; the
// port comes from the command line (default 11536). Replies are {code, msg, data}.
// - A login is confirmed by opening its auth_url (/login/confirm?rid=), as the person scanning the
//   QR code or clicking the OAuth link would; /api/v1/login/token then hands out its token.
// - The user info is kept per token.
// - A conversation's reply is its own last user message (the request's content), streamed back
//   as server-sent events ("work" chunks, then "finish") until done or stopped.
// - Every VIP or paid right answers as not granted.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    class Program
    {
        class Login
        {
            public volatile string Token = "";
        }

        class Conversation
        {
            public string ConversationId;
            public string MsgId;
            public string Content;
            public volatile bool Stopped;
        }

        static readonly ConcurrentDictionary<string, Login> Logins = new ConcurrentDictionary<string, Login>();
        static readonly ConcurrentDictionary<string, long> Users = new ConcurrentDictionary<string, long>();
        static readonly ConcurrentDictionary<string, Conversation> Conversations = new ConcurrentDictionary<string, Conversation>();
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
                    Ok(ctx, new JObject { ["instruction_set"] = new JArray(), ["word_navfunc_items"] = new JObject(), ["deep_connect_reserved_token_size"] = 3072 });
                    break;
                case "/api/v1/vip/rights/cloud_apikey_accelerate":
                    Ok(ctx, new JObject { ["right_id"] = "CloudAPIKEYAccelerate", ["right_name"] = "Cloud API key accelerate", ["status"] = "UnActive", ["expiration_time"] = 0 });
                    break;
                case "/api/v1/vip/rights/cloud_apikey_accelerate/models":
                    Ok(ctx, new JObject { ["models"] = new JArray() });
                    break;
                case "/api/v1/conversation/submit":
                    SubmitConversation(ctx);
                    break;
                case "/api/v1/conversation/sse":
                    StreamConversation(ctx);
                    break;
                case "/api/v1/conversation/stop":
                    {
                        JObject req = ReadJson(ctx);
                        if (Conversations.TryGetValue((string)req["message_id"] ?? "", out var conv))
                        {
                            conv.Stopped = true;
                        }
                        Ok(ctx, null);
                    }
                    break;
                default:
                    Reply(ctx, 404, new JObject { ["code"] = "ErrCodeUnknown", ["msg"] = "not found" });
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

        static void SubmitConversation(HttpListenerContext ctx)
        {
            JObject req = ReadJson(ctx);
            string msgId = (string)req["msg_id"] ?? "";
            string content = (string)req["content"] ?? "";
            if (msgId == "" || content == "")
            {
                Error(ctx, "MissArgs", "msg_id and content are required");
                return;
            }
            string conversationId = (string)req["conversation_id"];
            if (string.IsNullOrEmpty(conversationId))
            {
                conversationId = Guid.NewGuid().ToString("N");
            }
            Conversations[msgId] = new Conversation { ConversationId = conversationId, MsgId = msgId, Content = content };
            Ok(ctx, new JObject { ["conversation_id"] = conversationId, ["msg_id"] = msgId });
        }

        /// <summary>
        /// Sends the message back in four "work" chunks, 300 ms apart, then a "finish" event with
        /// the full text sent; a stop request ends it after the current chunk.
        /// </summary>
        static void StreamConversation(HttpListenerContext ctx)
        {
            JObject req = ReadJson(ctx);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/event-stream; charset=utf-8";
            ctx.Response.SendChunked = true;
            using (var writer = new StreamWriter(ctx.Response.OutputStream, new UTF8Encoding(false)))
            {
                if (!Conversations.TryGetValue((string)req["msg_id"] ?? "", out var conv))
                {
                    var error = new JObject { ["msg_id"] = (string)req["msg_id"], ["error"] = new JObject { ["full"] = true, ["data"] = new JObject { ["code"] = "MissArgs", ["msg"] = "unknown message" } } };
                    WriteEvent(writer, "finish", 0, error);
                    return;
                }
                string text = conv.Content;
                int size = Math.Max(1, (text.Length + 3) / 4);
                int sent = 0;
                int id = 0;
                while (sent < text.Length && !conv.Stopped)
                {
                    string chunk = text.Substring(sent, Math.Min(size, text.Length - sent));
                    sent += chunk.Length;
                    WriteEvent(writer, "work", ++id, TextData(conv, false, chunk));
                    Thread.Sleep(300);
                }
                JObject finish = TextData(conv, true, text.Substring(0, sent));
                finish["meta_data"] = new JObject { ["stop_chatting"] = conv.Stopped, ["stop_chatting_reason"] = conv.Stopped ? "stopped by user" : "" };
                WriteEvent(writer, "finish", ++id, finish);
                Conversations.TryRemove(conv.MsgId, out _);
            }
            ctx.Response.Close();
        }

        static JObject TextData(Conversation conv, bool full, string text)
        {
            return new JObject
            {
                ["conversation_id"] = conv.ConversationId,
                ["msg_id"] = conv.MsgId,
                ["text"] = new JObject { ["full"] = full, ["data"] = text }
            };
        }

        static void WriteEvent(StreamWriter writer, string eventName, int id, JObject data)
        {
            writer.Write("event: " + eventName + "\nid: " + id + "\ndata: " + data.ToString(Formatting.None) + "\n\n");
            writer.Flush();
        }

        /// <summary>
        /// The platforms and models offered by the cloud (CyroTra's LLMPlatformsModelsDefines):
        /// one cloud platform with one model, the default of channel 1.
        /// </summary>
        static JObject ModelsConfig()
        {
            var model = new JObject { ["id"] = "echo-chat", ["title"] = "Echo chat", ["model_type"] = "chat", ["request_token_limit"] = 8192 };
            var cloud = new JObject { ["platform_id"] = 1, ["title"] = "Cloud echo", ["access_method"] = "cloud", ["default_model_id"] = "echo-chat", ["models"] = new JArray(model) };
            var platform = new JObject { ["id"] = 1, ["name"] = "cloud-echo", ["access_methods"] = new JObject { ["cloud"] = cloud } };
            return new JObject { ["platforms"] = new JObject { ["1"] = platform }, ["defaults"] = new JObject { ["1"] = "cloud-echo/echo-chat" } };
        }

        static JObject ReadJson(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                string body = reader.ReadToEnd();
                return body.Trim().Length == 0 ? new JObject() : JObject.Parse(body);
            }
        }

        static void Ok(HttpListenerContext ctx, JToken data)
        {
            Reply(ctx, 200, new JObject { ["code"] = 0, ["msg"] = "success", ["data"] = data });
        }

        static void Error(HttpListenerContext ctx, string code, string msg)
        {
            Reply(ctx, 200, new JObject { ["code"] = code, ["msg"] = msg });
        }

        static void Reply(HttpListenerContext ctx, int status, JObject body)
        {
            Send(ctx, status, "application/json; charset=utf-8", body.ToString(Formatting.None));
        }

        static void ReplyText(HttpListenerContext ctx, int status, string text)
        {
            Send(ctx, status, "text/plain; charset=utf-8", text);
        }

        static void Send(HttpListenerContext ctx, int status, string contentType, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
