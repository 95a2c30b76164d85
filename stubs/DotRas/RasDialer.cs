// Stand-in for the DotRas library, which no package registry serves: only the members that WindowsVPNManager
// calls; dialling over PPTP, L2TP or IKEv2 needs the real library on Windows. This file: a dial never connects.
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace DotRas
{
    public sealed class RasHandle
    {
    }

    public class RasEapOptions
    {
        public RasEapOptions(bool nonInteractive, bool logOn, bool preview)
        {
        }
    }

    public class RasDialOptions
    {
        public RasDialOptions(bool usePrefixSuffix, bool pausedStates, bool setModemSpeaker, bool setSoftwareCompression, bool disableConnectedUI, bool disableReconnectUI, bool disableReconnect, bool noUser, bool router, bool customDial, bool useCustomScripting)
        {
        }
    }

    public enum RasConnectionState
    {
    }

    public class StateChangedEventArgs : EventArgs
    {
        public RasConnectionState State { get; }
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
        public int ExtendedErrorCode { get; }
    }

    public class DialCompletedEventArgs : EventArgs
    {
        public DialCompletedEventArgs(RasHandle handle, Exception error)
        {
            Handle = handle;
            Error = error;
        }

        public RasHandle Handle { get; }
        public Exception Error { get; }
        public bool Connected => false;
    }

    public class RasDialer
    {
        public event EventHandler<DialCompletedEventArgs> DialCompleted;
        //// nothing is dialled, so no dial state ever changes
        public event EventHandler<StateChangedEventArgs> StateChanged { add { } remove { } }

        public string PhoneBookPath { get; set; }
        public string EntryName { get; set; }
        public NetworkCredential Credentials { get; set; }
        public RasEapOptions EapOptions { get; set; }
        public RasDialOptions Options { get; set; }
        public int Timeout { get; set; }
        public ISynchronizeInvoke SynchronizingObject { get; set; }
        public bool IsBusy { get; private set; }

        public RasHandle DialAsync()
        {
            RasHandle handle = new RasHandle();
            IsBusy = true;
            Action complete = () =>
            {
                IsBusy = false;
                DialCompleted?.Invoke(this, new DialCompletedEventArgs(handle, new NotSupportedException("RAS is not available: this DotRas stand-in dials nothing (" + EntryName + ").")));
            };
            if (SynchronizingObject != null)
                SynchronizingObject.BeginInvoke(complete, null);
            else
                ThreadPool.QueueUserWorkItem(_ => complete());
            return handle;
        }

        public void DialAsyncCancel()
        {
            IsBusy = false;
        }
    }
}
