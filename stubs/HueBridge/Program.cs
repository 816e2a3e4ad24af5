// Stand-in for the Hue bridge, a device this machine lacks: it answers GET /api/<user>/groups and
// /lights with the groups and lights of a JSON file, and PUT /api/<user>/groups/<id> makes that
// group the one that streams.
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace HueBridge
{
    public static class Program
    {
        /// <summary>
        /// Usage: HueBridge &lt;prefix, e.g. http://127.0.0.1:8080/&gt; &lt;JSON file&gt;
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args[0], File.ReadAllText(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers at the prefix, on a worker thread, from the JSON text's groups and lights.
        /// </summary>
        public static void Start(string prefix, string json)
        {
            var data = JObject.Parse(json);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // api, user, groups or lights, group id
                    var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                    string reply;
                    if (context.Request.HttpMethod == "PUT")
                    {
                        foreach (var group in ((JObject)data["groups"]).Properties())
                        {
                            if (group.Value["stream"] is JObject stream)
                            {
                                stream["active"] = group.Name == path[3];
                            }
                        }

                        reply = $"[{{\"success\":{{\"/groups/{path[3]}/stream/active\":true}}}}]";
                    }
                    else
                    {
                        reply = data[path[2]].ToString();
                    }

                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                    context.Response.Close();
                }
            });
        }
    }
}
