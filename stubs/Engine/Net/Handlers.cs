// Stand-in for the game engine's download and upload handlers (UnityEngine.Networking):
// plain holders of the bytes received or to send.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] received;

        public byte[] data
        {
            get { return received; }
        }

        /// <summary>The body as UTF-8 text (a leading byte-order mark dropped); null before completion.</summary>
        public string text
        {
            get
            {
                if (received == null)
                {
                    return null;
                }
                int skip = received.Length >= 3 && received[0] == 0xEF && received[1] == 0xBB && received[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(received, skip, received.Length - skip);
            }
        }

        internal virtual void Receive(byte[] bytes)
        {
            received = bytes;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
