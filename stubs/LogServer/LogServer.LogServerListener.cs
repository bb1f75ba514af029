// Stand-in for the log server that PriteTraServiceCli's sync uploads to: the real one can't be had
// here. It takes POST /logs with {"clientRole":...,"messages":[...]} and hands each batch on.
namespace LogServer {
    using System;
    using System.Linq;
    using System.Net;
    using System.Text.Json;
    using System.Threading.Tasks;


    /// <summary>
    /// Listens on one address; each batch posted to /logs goes to BatchReceived with its client
    /// role, and any other request gets 404.
    /// </summary>
    public class LogServerListener : IDisposable {
        private readonly HttpListener listener = new HttpListener();

        public event Action<string, JsonElement[]> BatchReceived;

        public LogServerListener(string prefix) {
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() {
            listener.Close();
        }

        private void Serve() {
            while (listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return;
                }
                HttpListenerRequest request = context.Request;
                if (request.HttpMethod == "POST" && request.Url.AbsolutePath.EndsWith("/logs")) {
                    try {
                        using (JsonDocument document = JsonDocument.Parse(request.InputStream)) {
                            JsonElement root = document.RootElement;
                            JsonElement[] messages = root.GetProperty("messages").EnumerateArray().Select(m => m.Clone()).ToArray();
                            BatchReceived?.Invoke(root.GetProperty("clientRole").GetString(), messages);
                        }
                    } catch (Exception) {
                        context.Response.StatusCode = 400;
                    }
                } else {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
