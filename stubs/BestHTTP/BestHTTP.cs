// Stand-in for Best HTTP (the BestHTTP networking library). Not the real library: a small plain
// replacement with the members the game calls. Requests go out for real through one HttpClient
// (to the STUB_SERVER when that is set; offline they fail at once); the callback runs on the main
// thread, from a hidden MonoBehaviour's Update, on a frame after the one the request was sent on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message ?? string.Empty;
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; private set; }
        public string DataAsText { get { return Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        Task<HTTPResponse> task;
        int sentFrame;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            Callback = callback;
            MethodType = HTTPMethods.Get;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }

        // Form fields, sent as application/x-www-form-urlencoded.
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing) return this;
            State = HTTPRequestStates.Processing;
            Response = null;
            sentFrame = Time.frameCount;
            task = Run();
            RequestDriver.Add(this);
            return this;
        }

        async Task<HTTPResponse> Run()
        {
            if (EngineHost.Offline) throw new HttpRequestException("No internet connection");
            string url = EngineHost.Redirect(Uri.AbsoluteUri);
            var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, url);
            if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
            using (HttpResponseMessage response = await client.SendAsync(message))
            {
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, body);
            }
        }

        // Called by the driver on the main thread; true once the request is over and reported.
        internal bool TryFinish()
        {
            if (!task.IsCompleted || Time.frameCount <= sentFrame) return false;
            if (task.IsCompletedSuccessfully)
            {
                Response = task.Result;
                State = HTTPRequestStates.Finished;
            }
            else
            {
                State = task.IsCanceled ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            if (Callback != null)
            {
                try { Callback(this, Response); }
                catch (Exception e) { EngineHost.HandleException(e); }
            }
            return true;
        }
    }

    // The hidden object that hands finished requests back to the game, once a frame.
    sealed class RequestDriver : MonoBehaviour
    {
        static RequestDriver current;
        static readonly List<HTTPRequest> pending = new List<HTTPRequest>();

        internal static void Add(HTTPRequest request)
        {
            if (current == null)
            {
                pending.Clear();
                current = EngineHost.Hidden<RequestDriver>("[BestHTTP]");
            }
            pending.Add(request);
        }

        void Update()
        {
            foreach (HTTPRequest request in pending.ToArray())
                if (request.TryFinish()) pending.Remove(request);
        }
    }
}
