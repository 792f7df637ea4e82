/*
 * Holds one Server-Sent Events message and converts it to and from JSON with Newtonsoft.Json.
 * ParseSSEMsg walks the lines of a single message and routes each one by its field prefix into
 * Event, Id, Retry or Data. Lines it does not recognise are kept in UnparsedMsg. It returns a
 * success flag paired with the model, and when parsing fails it gives the reason in errMsg.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyroTra
{
    public class RespSSEStreamModel
    {
        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("retry")]
        public int Retry { get; set; }

        [JsonProperty("data")]
        public List<string> Data { get; set; }

        [JsonProperty("unparsed_msg")]
        public List<string> UnparsedMsg { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);
        public static RespSSEStreamModel FromJson(string json) => JsonConvert.DeserializeObject<RespSSEStreamModel>(json);

        //解析SSE数据
        public static (bool, RespSSEStreamModel) ParseSSEMsg(List<string> msgList, out string errMsg)
        {
            // Starts with empty strings and lists so the checks below never meet null fields,
            // unless a ping line clears the model.
            var content = new RespSSEStreamModel { Event = "", Id = "", Retry = 0, Data = new List<string>(), UnparsedMsg = new List<string>() };
            bool ret = false;
            errMsg = "";

            try
            {
                bool hasPing = false;
                foreach (string msg in msgList)
                {
                    if (msg.StartsWith("event:"))
                    {
                        content.Event = msg.Substring("event:".Length).Trim();
                    }
                    else if (msg.StartsWith("id:"))
                    {
                        content.Id = msg.Substring("id:".Length).Trim();
                    }
                    else if (msg.StartsWith("retry:"))
                    {
                        // A retry value that is not an integer is ignored, so Retry keeps 0 or an
                        // earlier value.
                        if (int.TryParse(msg.Substring("retry:".Length).Trim(), out var retry))
                        {
                            content.Retry = retry;
                        }
                    }
                    else if (msg.StartsWith(": ping"))
                    {
                        System.Console.WriteLine("ping message");
                        // A ping yields (true, null), so a caller must read success with a null
                        // model as a keep-alive. Any later non-ping line then dereferences null,
                        // and the catch returns (false, null).
                        content = null;
                        hasPing = true;
                    }
                    else if (msg.StartsWith("data:"))
                    {
                        string m = msg.Substring("data:".Length).Trim();
                        // Each data line becomes its own entry, so two data lines give two items
                        // rather than one joined string; "data:  {x} " is stored as "{x}".
                        content.Data.Add(m);
                    }
                    else
                    {
                        content.UnparsedMsg.Add(msg);
                    }
                }

                if (hasPing)
                {
                    ret = true;
                }
                else
                {
                    // Without a ping, success needs a non-empty event name and at least one data
                    // line; e.g. "event: msg" plus "data: {}" gives Event "msg", Data ["{}"] and
                    // true.
                    if (!string.IsNullOrEmpty(content.Event) && content.Data.Count > 0)
                    {
                        ret = true;
                    }
                    else
                    {
                        errMsg = "parse sse failed, not found data or event";
                    }
                }
            }
            catch (System.Exception ex)
            {
                errMsg = $"parse sse exception: {ex}";
                content = null;
            }
            return (ret, content);
        }

    }

}
