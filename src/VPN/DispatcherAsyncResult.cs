using System;
using System.Threading;
using System.Windows.Threading;

namespace ValraTo.VPN
{
    class DispatcherAsyncResult : IAsyncResult
    {
        DispatcherOperation operation;

        public DispatcherAsyncResult(DispatcherOperation operation)
        {
            this.operation = operation;
        }

        public object AsyncState
        {
            get { return operation; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return ((IAsyncResult)operation.Task).AsyncWaitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return operation.Status == DispatcherOperationStatus.Completed || operation.Status == DispatcherOperationStatus.Aborted; }
        }
    }
}
