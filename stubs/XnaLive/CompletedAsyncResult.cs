// Part of the XNA stand-in: the Begin/End calls of this stand-in complete at once, with this result.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    sealed class CompletedAsyncResult : IAsyncResult
    {
        readonly object state;
        readonly object value;

        CompletedAsyncResult(object value, object state)
        {
            this.value = value;
            this.state = state;
        }

        public static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedAsyncResult result = new CompletedAsyncResult(value, state);
            // Runs the callback before returning, on the caller's thread; a real Begin call may
            // complete later elsewhere.
            if (callback != null)
                callback(result);
            return result;
        }

        public static T Value<T>(IAsyncResult result)
        {
            return (T)((CompletedAsyncResult)result).value;
        }

        public object AsyncState { get { return state; } }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }
}
