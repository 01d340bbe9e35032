// Stand-in for the game engine's UnityWebRequest (UnityEngine.Networking): real HTTP through
// HttpClient (see WebTransport.cs), finished on a later frame like the engine's.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's class, this stub has no Post, Put, Delete or Head factories, no Abort, no
    /// progress values and no GetResponseHeader.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private WebCall call;
        private UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds before the request is given up; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            }
            operation = new UnityWebRequestAsyncOperation(this);
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            string contentType = uploadHandler != null ? uploadHandler.contentType : null;
            call = WebCall.Start(url, method, body, contentType, requestHeaders, timeout, Apply);
            return operation;
        }

        private void Apply(WebResult result)
        {
            call = null;
            responseCode = result.responseCode;
            isNetworkError = result.networkError;
            isHttpError = result.HttpError;
            if (result.networkError)
            {
                error = result.error;
            }
            else if (result.HttpError)
            {
                error = "HTTP/1.1 " + result.responseCode + " " + result.reason;
            }
            if (downloadHandler != null)
            {
                downloadHandler.Receive(result.data ?? new byte[0]);
            }
            isDone = true;
            operation.Finish();
        }

        /// <summary>
        /// Only a pending call is cancelled, and Apply then never runs. Unity's Dispose also
        /// disposes the upload and download handlers by default, while this stub leaves them alone.
        /// </summary>
        public void Dispose()
        {
            if (call != null)
            {
                call.Abort();
                call = null;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }
    }
}
