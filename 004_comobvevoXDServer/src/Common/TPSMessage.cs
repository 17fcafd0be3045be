using System;

namespace com.obvevo.Common
{
    /// <summary>
    /// A controller message on its way to or from a device: the fields of TMQeJSMsg.
    /// </summary>
    public class TPSMessage : COMMessage
    {
        public TPSMessage()
        {
            AppID = 120;
        }

        public DateTime FTimeStamp { get; set; }
        public string FSender { get; set; }
        public string FReceiver { get; set; }
        public string FReceiverIP { get; set; }
        public int FTargetId { get; set; }
        public int FResponseId { get; set; }
        public string FDoCmd { get; set; }
        public string FMsgData { get; set; }
    }
}
