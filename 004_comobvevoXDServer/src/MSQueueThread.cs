using System.Messaging;
using com.obvevo.Common;
using System;

namespace com.obvevo.XD_Server
{
    public class MSQueueThread
    {
        private MessageQueue _queue;
        private MessageQueue _outQueue;

        public void Run()
        {
            try
            {
                string outQueue = XDServer.Default.OutQueue;

                _queue = new MessageQueue(outQueue);
                _queue.Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) });

                ServerCore.WriteLine("MS Queue Thread started");
                _queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine(ex.Message);
                throw;
            }
           
        }

        private static void ProcessMessage(TMQeJSMsg tps)
        {
            if (tps != null)
            {
                if (tps.Sender == null)
                    tps.Sender = "";

                if (tps.DoCmd == null)
                    tps.DoCmd = "";
                if (tps.MsgData == null)
                    tps.MsgData = "";
                if (tps.Receiver == null)
                    tps.Receiver = "";

                var tmqMsg = new TPSMessage
                                 {
                                     FDoCmd = tps.DoCmd,
                                     FMsgData = tps.MsgData,
                                     FResponseId = tps.ResponseId,
                                     FSender = tps.Sender,
                                     FTargetId = tps.TargetId,
                                     FTimeStamp = tps.TimeStamp,
                                     FReceiverIP = tps.ReceiverIP,
                                     FReceiver = tps.Receiver
                                 };

                // Ensure not nuyll values
                if (tmqMsg.FDoCmd == null) tmqMsg.FDoCmd = "";
                if (tmqMsg.FMsgData == null) tmqMsg.FMsgData = "";
                if (tmqMsg.FSender == null) tmqMsg.FSender = "";

                System.Threading.Tasks.Task.Factory.StartNew(() => ServerCore.Instance.SendMessageToMobile(tmqMsg));
            }
        }
        
        private void QueueReceiveCompleted(IAsyncResult asyncResult)
        {
            
            try
            {                
                var msg = _queue.EndReceive(asyncResult);
                if (msg.Body is TMQeJSMsg)
                {                    
                    TMQeJSMsg tps = (TMQeJSMsg) msg.Body;

                    ProcessMessage(tps);
                    while (tps != null)
                    {
                        msg = _queue.Receive(new TimeSpan(0, 0, 0, 5));
                        if (msg == null)
                        {
                            break;
                        }
                        tps = msg.Body as TMQeJSMsg;
                        ProcessMessage(tps);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (!ex.Message.Contains("Timeout"))
                {
                    ServerCore.WriteLine(ex.Message);
                }
            }            
            _queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
        }        

        public void SendMessage(TMQeJSMsg msg)
        {
            if (_outQueue == null)
            {
                _outQueue = new MessageQueue(XDServer.Default.InQueue);
                XmlMessageFormatter formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) });
                _outQueue.Formatter = formatter;
            }
            try
            {
                _outQueue.Send(msg);
            }
            catch (System.Exception ex)
            {
                ServerCore.WriteLine(ex.Message);
            }
        }
    }
}
