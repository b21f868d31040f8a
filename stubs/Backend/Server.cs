// Stand-in for every server the app talks to (meeting web API and rooms, AI assistant service,
// remote desktop agent, account service): one small HttpListener on this machine, at the base URL of
// VRMeeting/ProjectSettings/Server.json. Each route computes its answer from the request and
// the state it keeps; the route files beside this one register them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Backend
{
    public static class Server
    {
        public delegate JsonNode Handler(JsonNode body, HttpListenerRequest request);

        private static readonly Dictionary<string, Handler> s_Routes = new Dictionary<string, Handler>();
        private static HttpListener s_Listener;

        public static string BaseUrl { get; private set; }

        /// <summary>Starts listening (once per process) at the base URL of the given Server.json.</summary>
        public static void Start(string serverJsonPath)
        {
            if (s_Listener != null)
            {
                return;
            }
            var settings = JsonNode.Parse(File.ReadAllText(serverJsonPath));
            BaseUrl = settings["baseUrl"].GetValue<string>().TrimEnd('/');
            // Each route file beside this one has a static Register(JsonNode settings); all routes
            // are in place before the first request is taken.
            foreach (var type in typeof(Server).Assembly.GetTypes())
            {
                if (type.Namespace == "Backend" && type.GetMethod("Register") is MethodInfo register)
                {
                    register.Invoke(null, new object[] { settings });
                }
            }
            s_Listener = new HttpListener();
            s_Listener.Prefixes.Add(BaseUrl + "/");
            s_Listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Registers the handler of "METHOD /path" (the path without its query string).</summary>
        public static void Map(string method, string path, Handler handler)
        {
            s_Routes[method + " " + path] = handler;
        }

        private static async Task Serve()
        {
            while (s_Listener.IsListening)
            {
                var context = await s_Listener.GetContextAsync();
                _ = Task.Run(() => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            s_Routes.TryGetValue(request.HttpMethod + " " + request.Url.AbsolutePath, out var handler);
            int status = 200;
            JsonNode answer;
            try
            {
                var text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                var body = text.Length > 0 ? JsonNode.Parse(text) : null;
                if (handler == null)
                {
                    status = 404;
                    answer = new JsonObject { ["error"] = "no route " + request.HttpMethod + " " + request.Url.AbsolutePath };
                }
                else
                {
                    answer = handler(body, request);
                }
            }
            catch (Exception e)
            {
                status = e is ArgumentException ? 400 : 500;
                answer = new JsonObject { ["error"] = e.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? "{}");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
