// Stand-in for the game engine's WWW (UnityEngine): a yield-able download over the same
// transport as UnityWebRequest; `yield return www` waits until it is done.
using System;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private WebCall call;
        private byte[] received;

        public string url { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>Null on success; the failure or "404 Not Found"-style status otherwise.</summary>
        public string error { get; private set; }

        /// <summary>
        /// This is only 0 or 1 here, while Unity's WWW reports the fraction downloaded so far.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public byte[] bytes
        {
            get { return received ?? new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public WWW(string url)
        {
            this.url = url;
            call = WebCall.Start(url, "GET", null, null, null, 0, Apply);
        }

        private void Apply(WebResult result)
        {
            call = null;
            received = result.data;
            if (result.networkError)
            {
                error = result.error;
            }
            else if (result.HttpError)
            {
                error = result.responseCode + " " + result.reason;
            }
            isDone = true;
        }

        public void Dispose()
        {
            if (call != null)
            {
                call.Abort();
                call = null;
            }
        }
    }
}
