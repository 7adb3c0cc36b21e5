// Stand-in for Unity's web requests (UnityEngine.Networking) and WWWForm: a file path reads the file,
// http and https go over the network with HttpClient; the request is done when SendWebRequest returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// A fixed 10-second timeout is used, while Unity's default timeout of 0 means no limit.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string url;
        private readonly WWWForm form;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, null); }
        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, formData); }

        /// <summary>
        /// Unlike Unity, where the request runs in the background and the operation completes on a
        /// later frame, this stub blocks until the whole request is finished and then returns an
        /// operation already marked done.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (url.StartsWith("http://") || url.StartsWith("https://")) SendHttp();
            else if (File.Exists(url)) { downloadHandler.text = File.ReadAllText(url); result = Result.Success; }
            else Fail(Result.ConnectionError, "Cannot connect to destination host");
            return new UnityWebRequestAsyncOperation { isDone = true, progress = 1f };
        }

        private void SendHttp()
        {
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            try
            {
                using (HttpResponseMessage response = client.Send(request))
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    downloadHandler.text = reader.ReadToEnd();
                    int status = (int)response.StatusCode;
                    if (status >= 400) Fail(Result.ProtocolError, $"HTTP/1.1 {status} {response.ReasonPhrase}");
                    else result = Result.Success;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                Fail(Result.ConnectionError, "Cannot connect to destination host");
            }
        }

        private void Fail(Result failure, string message) { result = failure; error = message; }

        public void Dispose() { }
    }
}
