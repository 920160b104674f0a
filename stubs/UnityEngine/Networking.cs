// Stand-in for Unity's web requests and JSON: real HTTP requests, done when yielded, and System.Text.Json.
// UNITY_URL_MAP points hosts at this machine: "https://host.example=http://127.0.0.1:5080", several separated by spaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Http
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        internal static string map(string url)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("UNITY_URL_MAP") ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = pair.Split('=', 2);
                if (url.StartsWith(p[0]))
                {
                    return p[1] + url.Substring(p[0].Length);
                }
            }
            return url;
        }

        // (status, text, error): status 0 when the request did not get through
        internal static (int, string, string) send(HttpMethod method, string url, byte[] body, Dictionary<string, string> headers)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return (0, string.Empty, "Cannot resolve destination host");
            }
            try
            {
                var request = new HttpRequestMessage(method, map(url));
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    if (headers.TryGetValue("Content-Type", out string type))
                    {
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                    }
                }
                HttpResponseMessage response = client.Send(request);
                string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                return ((int)response.StatusCode, text, response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (0, string.Empty, e.Message);
            }
        }
    }

    public class WWW
    {
        public string text;
        public string error;

        /// <summary>
        /// The request runs to its end inside the constructor, unlike Unity's WWW, which downloads
        /// in the background and fills text and error when done.
        /// </summary>
        public WWW(string url)
        {
            (_, text, error) = Http.send(HttpMethod.Get, url, null, null);
        }
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        string url;
        string method;
        byte[] body;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        public bool isNetworkError;
        public bool isHttpError;
        public string error;

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest { url = uri, method = "PUT", body = bodyData };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// The request finishes before this returns and the request itself comes back, unlike
        /// Unity, which returns an asynchronous operation that completes later.
        /// </summary>
        public UnityWebRequest SendWebRequest()
        {
            (int status, _, string e) = Http.send(new HttpMethod(method), url, body, headers);
            isNetworkError = status == 0;
            isHttpError = status >= 400;
            error = e;
            return this;
        }
    }
}
