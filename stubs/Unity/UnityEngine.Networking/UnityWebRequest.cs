// Stand-in for UnityEngine.Networking (Unity is not rebuilt here): a request really fetches its URL over HTTP
// (see UnityEngine.StandIn.Http) when sent, and is done when the answer is in.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        /// <summary>A system error: the host could not be reached (an HTTP error status is an answer, not this).</summary>
        public bool isError { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, DownloadHandler downloadHandler) { this.url = url; this.downloadHandler = downloadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());

        public AsyncOperation Send()
        {
            var r = Http.Fetch(url);
            responseCode = r.status;
            isError = r.status == 0;
            error = r.error;
            if (r.error == null) downloadHandler?.Receive(r.data, url);
            isDone = true;
            return new AsyncOperation();
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes, string url) => data = bytes;
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        internal override void Receive(byte[] bytes, string url)
        {
            base.Receive(bytes, url);
            bundle = AssetBundle.FromBytes(bytes, url);
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.bundle;
    }
}
