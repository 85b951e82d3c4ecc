// Stand-in for the Unity engine's yield instructions and its WWW web request: real HTTP through
// HttpClient. With STUB_SERVER set, the scheme and host of every request are replaced by it;
// offline (GAME_OFFLINE) every request fails at once.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Every request gives up after 15 seconds; Unity's WWW sets no timeout of its own.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<byte[]> task;
        string failure;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Send(EngineHost.Redirect(url), form);
        }

        async Task<byte[]> Send(string target, WWWForm form)
        {
            if (EngineHost.Offline)
            {
                failure = "Cannot resolve destination host";
                return new byte[0];
            }
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(target)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                return body;
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
                return new byte[0];
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>
        /// Does nothing here, so an unfinished request runs on; Unity's Dispose aborts the
        /// download.
        /// </summary>
        public void Dispose() { }
    }
}
