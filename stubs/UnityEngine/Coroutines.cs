// Stand-in for the Unity engine (UnityEngine): coroutine handles and yield instructions, and WWW (a real HTTP GET
// through HttpClient, which honours the standard http_proxy setting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal double resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    // The request runs in the background; the first frame that looks at it waits for its answer, so a run with the
    // same answers repeats exactly.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;

        public WWW(string url)
        {
            request = Fetch(url);
        }

        static async Task<string> Fetch(string url)
        {
            using HttpResponseMessage response = await client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public bool isDone
        {
            get
            {
                try
                {
                    request.Wait();
                }
                catch (AggregateException)
                {
                }
                return true;
            }
        }

        public override bool keepWaiting => !isDone;

        public string text => isDone && request.IsCompletedSuccessfully ? request.Result : "";

        public string error => isDone && !request.IsCompletedSuccessfully ? request.Exception.InnerException.Message : null;
    }
}
