// Stand-in for the Qiniu upload SDK (Qiniu.IO.UploadManager, Qiniu.Http.HttpResult): sends the bytes
// by HTTP PUT to the game server stand-in's storage, <EngineSettings.ServerUrl>/qiniu/upload/<key>.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using UnityEngine;

namespace Qiniu.Http
{
    public class HttpResult
    {
        public int Code { get; set; }
        public string Text { get; set; }
    }
}

namespace Qiniu.IO
{
    using Qiniu.Http;

    public class UploadManager
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // The threshold and form-upload choice of the real SDK do not matter here: one request each.
        public UploadManager(long putThreshold = 0, bool useFormUpload = false)
        {
        }

        // Synchronous, as the SDK's call is.
        public HttpResult UploadData(byte[] data, string key, string token)
        {
            string server = EngineSettings.ServerUrl;
            if (string.IsNullOrEmpty(server))
            {
                return new HttpResult { Code = -1, Text = "no server set (EngineSettings.ServerUrl)" };
            }
            string path = string.Join("/", Array.ConvertAll((key ?? "").Split('/'), Uri.EscapeDataString));
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Put, server.TrimEnd('/') + "/qiniu/upload/" + path);
                request.Headers.TryAddWithoutValidation("Authorization", "UpToken " + token);
                request.Content = new ByteArrayContent(data ?? new byte[0]);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                using (HttpResponseMessage response = client.Send(request))
                {
                    string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    return new HttpResult { Code = (int)response.StatusCode, Text = text };
                }
            }
            catch (Exception e)
            {
                return new HttpResult { Code = -1, Text = e.Message };
            }
        }
    }
}
