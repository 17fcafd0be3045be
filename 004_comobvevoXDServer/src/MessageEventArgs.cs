/*
 * Event data that carries a device message and an optional user name. The byte-array constructor
 * parses JSON into the class chosen by AppID: 1 as LogonMessage, 2 as StringMessage, 120 as
 * TPSMessage.
 */
using System;
using com.obvevo.Common;
using System.Runtime.Serialization.Json;

namespace com.obvevo.XD_Server
{
    public  class MessageEventArgs : EventArgs
    {
        private string _user;
        private COMMessage _message;

        public MessageEventArgs(int appId, byte[] data)
        {
            switch(appId)
            {
                // Any other appId leaves Message null.
                case 1:
                    Message = COMMessage.FromJson<LogonMessage>(data);
                    break;                    
                case 2:
                    Message = COMMessage.FromJson<StringMessage>(data);
                    break;
                case 120:
                    Message = COMMessage.FromJson<TPSMessage>(data);
                    break;
            }
        }

        public MessageEventArgs(COMMessage message)
        {
            this.Message = message;
        }
        
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }
        public COMMessage Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
