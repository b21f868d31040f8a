// Stand-in for UnityEngine.Networking.UnityWebRequest: a GET hands file:// URLs on to File and other
// URLs to HttpClient; the operation completes on the frame loop, as Unity's does.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's UnityWebRequest.Result also has DataProcessingError, which this stub never
        /// reports.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient s_Client = new HttpClient();
        private readonly CancellationTokenSource m_Cts = new CancellationTokenSource();

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>
        /// Sending the same request a second time starts another fetch here; Unity throws
        /// InvalidOperationException instead.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            var context = SynchronizationContext.Current;
            Fetch().ContinueWith(_ =>
            {
                if (context != null)
                {
                    context.Post(op => ((UnityWebRequestAsyncOperation)op).Complete(), operation);
                }
                else
                {
                    operation.Complete();
                }
            }, TaskScheduler.Default);
            return operation;
        }

        private async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(uri.LocalPath, m_Cts.Token);
                    result = Result.Success;
                    return;
                }
                using var response = await s_Client.GetAsync(uri, m_Cts.Token);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(m_Cts.Token);
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>Stops a request still in flight.</summary>
        public void Dispose() => m_Cts.Cancel();
    }

    /// <summary>
    /// Only data is kept; Unity's DownloadHandler also offers text.
    /// </summary>
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}
