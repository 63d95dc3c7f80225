// Stand-in for the Unity player's networking (Unity is not rebuilt here): fetches a URL over HTTP with
// HttpClient, waiting for the answer. There is no network here beyond this machine: a host other than
// loopback is unreachable, as offline. A relative URL is resolved against Application.absoluteURL.
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine.StandIn
{
    public static class Http
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>The body of <paramref name="url"/>, or an error; status is the HTTP status, 0 when no answer came.</summary>
        public static (byte[] data, string error, long status) Fetch(string url)
        {
            if (string.IsNullOrEmpty(url)) return (null, "URL is empty", 0);
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                !(Uri.TryCreate(Application.absoluteURL, UriKind.Absolute, out var page) && Uri.TryCreate(page, url, out uri)))
                return (null, "Cannot resolve destination host", 0);
            if (uri.IsFile)
                return File.Exists(uri.LocalPath) ? (File.ReadAllBytes(uri.LocalPath), null, 200) : (null, "Cannot connect to destination host", 0);
            bool loopback = uri.IsLoopback || (IPAddress.TryParse(uri.Host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip));
            if (!loopback) return (null, "Cannot resolve destination host", 0);
            try
            {
                using (var response = client.GetAsync(uri).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return (null, (int)response.StatusCode + " " + response.ReasonPhrase, (int)response.StatusCode);
                    return (response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult(), null, (int)response.StatusCode);
                }
            }
            catch (Exception) { return (null, "Cannot connect to destination host", 0); }
        }
    }
}
