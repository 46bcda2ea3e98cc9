// Stand-in for the maker's VI library: a status message an MS method editor raises.
using System;

namespace BrimerelFisher.Janus.VI
{
    public class StatusMsgEventArgs : EventArgs
    {
        public StatusMsgEventArgs(StatusMsgType msgType, string status)
        {
            MsgType = msgType;
            Status = status;
        }

        public StatusMsgType MsgType { get; private set; }
        public string Status { get; private set; }
    }
}
