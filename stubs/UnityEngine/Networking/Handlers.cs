// Stand-in for Unity's UnityEngine.Networking upload and download handlers (UploadHandlerRaw, DownloadHandlerBuffer, DownloadHandlerTexture) and UnityWebRequestTexture.
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        internal string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);

        /// <summary>Called on the request's thread with the whole response body.</summary>
        internal void Receive(byte[] body) => bytes = body;

        /// <summary>Null when the body suits this handler, else the request's error.</summary>
        internal virtual string Check() => null;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D loaded;

        internal Texture2D texture
        {
            get
            {
                if (loaded == null && data != null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(data))
                        loaded = t;
                }
                return loaded;
            }
        }

        /// <summary>
        /// Only PNG data passes, unlike Unity, which also decodes JPG.
        /// </summary>
        internal override string Check() => Texture2D.PngSize(data, out _, out _) ? null : "Failed to decode the texture: the data is not a PNG image";

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
    }
}
