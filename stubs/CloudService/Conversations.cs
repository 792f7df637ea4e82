// Stand-in for the conversation endpoints of the add-ins' AI services, which CyroTra.UserManager
// calls on the cloud service or, for a local or API-key model, on the local service
// (PrivateServerHost): POST /api/v1/conversation/submit, /sse and /stop. The cloud stand-in and
// the local-service stand-in (which links this file) both answer them here.
// - A conversation's reply is its own last user message (the request's content), streamed back
//   as server-sent events ("work" chunks, then "finish") until done or stopped.
// - A request whose meta_data carries client_expect_function is answered as a model that honours
//   the client's expected function: no text, and the finish event's functions part holds that
//   function with the arguments the request gives it.
// Replies are {code, msg, data}.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    static class Conversations
    {
        class Conversation
        {
            public string ConversationId;
            public string MsgId;
            public string Content;
            public JObject ExpectFunction;
            public volatile bool Stopped;
        }

        static readonly ConcurrentDictionary<string, Conversation> Items = new ConcurrentDictionary<string, Conversation>();

        /// <summary>
        /// Answers the conversation endpoints; false for any other path.
        /// </summary>
        public static bool Handle(HttpListenerContext ctx, string path)
        {
            switch (path)
            {
                case "/api/v1/conversation/submit":
                    Submit(ctx);
                    return true;
                case "/api/v1/conversation/sse":
                    Stream(ctx);
                    return true;
                case "/api/v1/conversation/stop":
                    JObject req = ReadJson(ctx);
                    if (Items.TryGetValue((string)req["message_id"] ?? "", out var conv))
                    {
                        conv.Stopped = true;
                    }
                    Ok(ctx, null);
                    return true;
                default:
                    return false;
            }
        }

        static void Submit(HttpListenerContext ctx)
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
            var expect = (req["meta_data"] as JObject)?["client_expect_function"] as JObject;
            Items[msgId] = new Conversation { ConversationId = conversationId, MsgId = msgId, Content = content, ExpectFunction = expect };
            Ok(ctx, new JObject { ["conversation_id"] = conversationId, ["msg_id"] = msgId });
        }

        /// <summary>
        /// Sends the message back in four "work" chunks, 300 ms apart, then a "finish" event with
        /// the full text sent; a stop request ends it after the current chunk. An expected
        /// function is answered by the finish event alone.
        /// </summary>
        static void Stream(HttpListenerContext ctx)
        {
            JObject req = ReadJson(ctx);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/event-stream; charset=utf-8";
            ctx.Response.SendChunked = true;
            using (var writer = new StreamWriter(ctx.Response.OutputStream, new UTF8Encoding(false)))
            {
                if (!Items.TryGetValue((string)req["msg_id"] ?? "", out var conv))
                {
                    var error = new JObject { ["msg_id"] = (string)req["msg_id"], ["error"] = new JObject { ["full"] = true, ["data"] = new JObject { ["code"] = "MissArgs", ["msg"] = "unknown message" } } };
                    WriteEvent(writer, "finish", 0, error);
                    return;
                }
                string text = conv.ExpectFunction == null ? conv.Content : "";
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
                if (conv.ExpectFunction != null)
                {
                    finish["functions"] = new JObject { ["full"] = true, ["data"] = new JArray(conv.ExpectFunction) };
                }
                finish["meta_data"] = new JObject { ["stop_chatting"] = conv.Stopped, ["stop_chatting_reason"] = conv.Stopped ? "stopped by user" : "" };
                WriteEvent(writer, "finish", ++id, finish);
                Items.TryRemove(conv.MsgId, out _);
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

        public static JObject ReadJson(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                string body = reader.ReadToEnd();
                return body.Trim().Length == 0 ? new JObject() : JObject.Parse(body);
            }
        }

        public static void Ok(HttpListenerContext ctx, JToken data)
        {
            Reply(ctx, 200, new JObject { ["code"] = 0, ["msg"] = "success", ["data"] = data });
        }

        public static void Error(HttpListenerContext ctx, string code, string msg)
        {
            Reply(ctx, 200, new JObject { ["code"] = code, ["msg"] = msg });
        }

        public static void Reply(HttpListenerContext ctx, int status, JObject body)
        {
            Send(ctx, status, "application/json; charset=utf-8", body.ToString(Formatting.None));
        }

        public static void Send(HttpListenerContext ctx, int status, string contentType, string body)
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
