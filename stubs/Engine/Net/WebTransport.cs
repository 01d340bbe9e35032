// Stand-in for the game engine's web transport behind UnityWebRequest and WWW (UnityEngine):
// maps the URL (server setting, file://, jar:file://…!/assets/, plain paths), sends it with
// HttpClient or reads the file on a background task, and hands the result back on the frame
// thread through EngineLoop.OnFrame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebResult
    {
        public long responseCode;
        public string reason;
        public byte[] data;
        public string error;
        public bool networkError;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool HttpError
        {
            get { return !networkError && responseCode >= 400; }
        }
    }

    internal sealed class WebCall
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.All
        })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly Action<WebResult> apply;
        private Task<WebResult> task;
        private bool hooked;

        private WebCall(Action<WebResult> apply)
        {
            this.apply = apply;
        }

        /// <summary>
        /// Starts the call on the thread pool; apply runs inside a later frame once it has finished.
        /// </summary>
        public static WebCall Start(string url, string method, byte[] body, string contentType,
            List<KeyValuePair<string, string>> headers, int timeoutSeconds, Action<WebResult> apply)
        {
            WebCall call = new WebCall(apply);
            if (timeoutSeconds > 0)
            {
                call.cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            }
            CancellationToken token = call.cts.Token;
            List<KeyValuePair<string, string>> headerCopy = new List<KeyValuePair<string, string>>(headers ?? new List<KeyValuePair<string, string>>());
            call.task = Task.Run(() => Run(url, method, body, contentType, headerCopy, token));
            call.hooked = true;
            EngineLoop.OnFrame += call.OnFrame;
            return call;
        }

        public void Abort()
        {
            Unhook();
            cts.Cancel();
        }

        private void OnFrame()
        {
            if (!task.IsCompleted)
            {
                return;
            }
            Unhook();
            apply(task.Result);
        }

        private void Unhook()
        {
            if (hooked)
            {
                hooked = false;
                EngineLoop.OnFrame -= OnFrame;
            }
        }

        /// <summary>
        /// Gives the http(s) address to send to, or null with filePath set when the URL names a file.
        /// </summary>
        internal static string Resolve(string url, out string filePath)
        {
            filePath = null;
            if (string.IsNullOrEmpty(url))
            {
                filePath = "";
                return null;
            }
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                // Android's packed data: jar:file://<apk>!/assets/<rel> is StreamingAssets/<rel>.
                string rel;
                int at = url.IndexOf("!/assets/", StringComparison.Ordinal);
                if (at >= 0)
                {
                    rel = url.Substring(at + "!/assets/".Length);
                }
                else
                {
                    int bang = url.IndexOf("!/", StringComparison.Ordinal);
                    rel = bang >= 0 ? url.Substring(bang + 2) : "";
                }
                filePath = Path.Combine(EngineSettings.DataPath, "StreamingAssets", Uri.UnescapeDataString(rel));
                return null;
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
                filePath = path;
                return null;
            }
            bool http = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            if (http)
            {
                // When this setting is non-empty, every http or https request goes to that server
                // and keeps only the original path, query and fragment. For example, a URL whose
                // host is followed by /b?c becomes the trimmed server address plus /b?c, and a URL
                // with a bare host gets /. Unity itself sends the request to the host named in the
                // URL.
                string server = EngineSettings.ServerUrl;
                if (string.IsNullOrEmpty(server))
                {
                    return url;
                }
                int hostStart = url.IndexOf("://", StringComparison.Ordinal) + 3;
                int cut = url.IndexOfAny(new[] { '/', '?', '#' }, hostStart);
                string rest = cut < 0 ? "/" : url.Substring(cut);
                if (!rest.StartsWith("/", StringComparison.Ordinal))
                {
                    rest = "/" + rest;
                }
                return server.TrimEnd('/') + rest;
            }
            if (url.Contains("://"))
            {
                return url;
            }
            filePath = url;
            return null;
        }

        private static async Task<WebResult> Run(string url, string method, byte[] body, string contentType,
            List<KeyValuePair<string, string>> headers, CancellationToken token)
        {
            WebResult result = new WebResult();
            string filePath;
            string target;
            try
            {
                target = Resolve(url, out filePath);
            }
            catch (Exception e)
            {
                result.networkError = true;
                result.error = e.Message;
                return result;
            }

            if (target == null)
            {
                try
                {
                    result.data = await File.ReadAllBytesAsync(filePath, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    result.networkError = true;
                    result.error = "Request timeout";
                }
                catch (Exception)
                {
                    result.networkError = true;
                    result.error = "Cannot connect to destination host";
                }
                return result;
            }

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), target))
                {
                    bool needsBody = body != null || method == "POST" || method == "PUT" || method == "PATCH";
                    if (needsBody)
                    {
                        request.Content = new ByteArrayContent(body ?? new byte[0]);
                    }
                    bool typeSet = false;
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            continue;
                        }
                        if (request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                typeSet = true;
                            }
                        }
                    }
                    if (request.Content != null && !typeSet && !string.IsNullOrEmpty(contentType))
                    {
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }

                    using (HttpResponseMessage response = await client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        result.responseCode = (long)response.StatusCode;
                        result.reason = response.ReasonPhrase;
                        result.data = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                        {
                            result.headers[h.Key] = string.Join(", ", h.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                        {
                            result.headers[h.Key] = string.Join(", ", h.Value);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result.networkError = true;
                result.responseCode = 0;
                result.error = "Request timeout";
            }
            catch (Exception e)
            {
                result.networkError = true;
                result.responseCode = 0;
                result.error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            return result;
        }
    }
}
