// Stand-in for UnityEngine.WWW: a real HTTP request through one shared HttpClient, finished in the background and polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static int pending;

        /// <summary>Host API: requests still in flight (a host stepping frames faster than real time slows down meanwhile).</summary>
        public static int Pending
        {
            get { return pending; }
        }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] body = new byte[0];
        string failure;
        Texture2D decoded;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, form.headers)
        {
        }

        /// <summary>A POST when postData is given, otherwise a GET.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            Interlocked.Increment(ref pending);
            Task.Run(() => Send(request));
        }

        /// <summary>Form encoding: a space is '+', other reserved bytes of the UTF-8 text are %XX.</summary>
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        /// <summary>Downloads; nothing is cached here.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            return new WWW(url);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
                Interlocked.Decrement(ref pending);
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        /// <summary>Null while running and after a success; otherwise the status ("401 Unauthorized") or the transport error.</summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? body : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>The downloaded bytes decoded as an image (a 2x2 texture when they are not a PNG).</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded == null && done)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(body);
                }
                return decoded;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public void Dispose()
        {
            if (!done)
            {
                cancel.Cancel();
            }
        }
    }
}
