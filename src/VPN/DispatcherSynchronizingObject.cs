/*
 * Adapts a WPF Dispatcher to ISynchronizeInvoke, so code expecting that interface runs delegates
 * on the dispatcher's thread, either through Invoke or through BeginInvoke followed by EndInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace ValraTo.VPN
{
    class DispatcherSynchronizingObject : ISynchronizeInvoke
    {
        Dispatcher dispatcher;

        public DispatcherSynchronizingObject(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public bool InvokeRequired
        {
            // Always true, so callers always marshal, even when already on the dispatcher thread.
            get { return true; }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return new DispatcherAsyncResult(dispatcher.BeginInvoke(method, args));
        }

        public object EndInvoke(IAsyncResult result)
        {
            var ret = result as DispatcherAsyncResult;
            if (ret != null)
            {
                var op = ret.AsyncState as DispatcherOperation;
                // Blocks until the queued operation finishes and returns its result; a result of
                // any other shape gives null.
                if (op != null)
                    return op.Wait();
            }
            return null;
        }

        public object Invoke(Delegate method, object[] args)
        {
            return dispatcher.Invoke(method, args);
        }
    }
}
