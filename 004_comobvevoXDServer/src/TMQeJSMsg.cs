/*
 * Message record exchanged with MSMQ through an XmlMessageFormatter; its public fields are what
 * gets serialized.
 */
using System;

namespace com.obvevo.XD_Server
{    
    public class TMQeJSMsg
    {
        public DateTime TimeStamp;
        public string Sender;
        public string Receiver;
        public string ReceiverIP;
        public int TargetId;
        public int ResponseId;
        public string DoCmd;
        public string MsgData;
    }
}
