// Stand-in for the partner game service that the challenge mode talks to (the six
// /v3/games/user/*.action endpoints LanriTraSDK posts to) and for the store's receipt service
// (/verifyReceipt, which refuses every receipt). Plain HTTP on 127.0.0.1; state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public class GameService : IDisposable
    {
        /// <summary>The key the client appends when it signs (LanriTraSDK.createSign): part of the protocol.</summary>
        public const string SignKey = "YOUR_SIGN_KEY";
        /// <summary>Free challenges a user gets each day, and how many more he may buy.</summary>
        public const int DailyTimes = 3, DailyCanBuy = 2;

        public Version MinVersion = new Version(1, 0);
        /// <summary>A sign-in token expires this long after the service first sees it.</summary>
        public TimeSpan TokenLifetime = TimeSpan.FromHours(24);
        public int Port { get; private set; }

        class UserDay
        {
            public DateTime Date;
            public int remainTimes, canBuyCount, boughtCount, playedCount;
        }

        readonly Dictionary<string, UserDay> users = new Dictionary<string, UserDay>();
        readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        readonly object gate = new object();
        HttpListener listener;

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameService" }.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        public void Dispose() { Stop(); }

        void Loop()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                try { Serve(ctx); }
                catch (Exception e) { Console.WriteLine("[gameserver] " + e.Message); }
                finally { ctx.Response.Close(); }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            object answer;
            if (path == "/verifyReceipt")
                answer = new { status = 21003 }; // the receipt could not be authenticated
            else if (path.StartsWith("/v3/games/user/") && path.EndsWith(".action"))
            {
                string name = path.Substring(15, path.Length - 22);
                lock (gate) answer = Handle(name, System.Web.HttpUtility.ParseQueryString(body)["params"]);
            }
            else
                answer = null;
            string json = answer == null ? null : JsonSerializer.Serialize(answer, JsonOut);
            Console.WriteLine("[gameserver] " + path + " -> " + (json ?? "404"));
            if (json == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static object Result(int code, string msg, object data)
        {
            return new { code, msg, data };
        }

        object Handle(string name, string paramsJson)
        {
            if (Array.IndexOf(new[] { "queryRemainTimes", "getInfo", "commitOrderInfo", "commitScore", "buyCount", "serverQueryOrderInfo" }, name) < 0)
                return null;
            JsonElement p;
            try { p = JsonDocument.Parse(paramsJson ?? "").RootElement; }
            catch (JsonException) { return Result(2, "参数错误", null); }

            var dict = new SortedDictionary<string, string>();
            foreach (string key in new[] { "clientType", "clientVer", "apiVer", "timestamp", "appId", "openId", "userToken", "body" })
                dict.Add(key, Value(p, key));
            if (Sign(dict) != Value(p, "sign"))
                return Result(2, "签名错误", null);
            Version ver;
            // getInfo (the VIP state) answers whatever the version: the client reads 100002 from the others
            if (name != "getInfo" && (!Version.TryParse(dict["clientVer"], out ver) || ver < MinVersion))
                return Result(100002, "当前游戏版本过低", null);
            string openId = dict["openId"], token = dict["userToken"];
            if (string.IsNullOrEmpty(openId) || string.IsNullOrEmpty(token))
                return Result(100001, "授权已过期", null);
            string tokenKey = openId + "\n" + token;
            DateTime first;
            if (!tokens.TryGetValue(tokenKey, out first))
                tokens[tokenKey] = first = DateTime.Now;
            if (DateTime.Now - first >= TokenLifetime)
                return Result(100001, "授权已过期", null);

            UserDay u = Today(openId);
            switch (name)
            {
                case "getInfo":
                    return Result(0, "成功", new { isVIP = false });
                case "commitScore":
                    if (u.remainTimes <= 0)
                        return Result(3, "今日挑战次数已用完，上传失败", Times(u));
                    u.remainTimes--;
                    u.playedCount++;
                    break;
                case "commitOrderInfo":
                case "buyCount":
                case "serverQueryOrderInfo":
                    return Result(1, "无效订单", Times(u)); // no order is ever paid
            }
            return Result(0, "成功", Times(u));
        }

        static object Times(UserDay u)
        {
            return new { u.remainTimes, u.canBuyCount, u.boughtCount, u.playedCount };
        }

        UserDay Today(string openId)
        {
            UserDay u;
            if (!users.TryGetValue(openId, out u) || u.Date != DateTime.Today)
                users[openId] = u = new UserDay { Date = DateTime.Today, remainTimes = DailyTimes, canBuyCount = DailyCanBuy };
            return u;
        }

        /// <summary>A field as the client put it in its sign: strings as they are, numbers as written, body as its JSON.</summary>
        static string Value(JsonElement o, string key)
        {
            JsonElement v;
            if (o.ValueKind != JsonValueKind.Object || !o.TryGetProperty(key, out v))
                return null;
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False: return v.GetRawText();
                case JsonValueKind.Object: return key == "body" ? v.GetRawText() : null; // the client writes null as {}
                default: return null;
            }
        }

        /// <summary>The client's sign: sorted key=value&amp; pairs (empty values left out), then key=, MD5 in upper-case hex.</summary>
        public static string Sign(SortedDictionary<string, string> dict)
        {
            var str = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in dict)
            {
                if (string.IsNullOrEmpty(pair.Value) || pair.Key == "key")
                    continue;
                str.Append(pair.Key + "=" + pair.Value + "&");
            }
            str.Append("key=" + SignKey);
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str.ToString())));
        }
    }
}
