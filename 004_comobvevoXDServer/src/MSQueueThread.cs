/*
 * Connects two MSMQ queues with the mobile side. Run opens the queue named by OutQueue and starts
 * an asynchronous receive. Its callback turns each TMQeJSMsg into a TPSMessage and hands it to
 * ServerCore for delivery to a device. SendMessage posts device messages to the queue named by
 * InQueue. Both queues use an XML formatter for TMQeJSMsg, so anything on them must deserialize as
 * that type.
 */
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
                // Run returns at once; receiving goes on in callbacks that re-arm themselves.
                _queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine(ex.Message);
                throw;
            }
           
        }

        /// <summary>
        /// Turns nulls into empty strings before copying. Delivery starts on a separate task, so a
        /// slow or unreachable device does not hold up the queue.
        /// </summary>
        private static void ProcessMessage(TMQeJSMsg tmqMsg)
        {
            if (tmqMsg != null)
            {
                if (tmqMsg.Sender == null)
                    tmqMsg.Sender = "";

                if (tmqMsg.DoCmd == null)
                    tmqMsg.DoCmd = "";
                if (tmqMsg.MsgData == null)
                    tmqMsg.MsgData = "";
                if (tmqMsg.Receiver == null)
                    tmqMsg.Receiver = "";

                var tpsMessage = new TPSMessage
                                 {
                                     FDoCmd = tmqMsg.DoCmd,
                                     FMsgData = tmqMsg.MsgData,
                                     FResponseId = tmqMsg.ResponseId,
                                     FSender = tmqMsg.Sender,
                                     FTargetId = tmqMsg.TargetId,
                                     FTimeStamp = tmqMsg.TimeStamp,
                                     FReceiverIP = tmqMsg.ReceiverIP,
                                     FReceiver = tmqMsg.Receiver
                                 };

                // Ensure not null values
                if (tpsMessage.FDoCmd == null) tpsMessage.FDoCmd = "";
                if (tpsMessage.FMsgData == null) tpsMessage.FMsgData = "";
                if (tpsMessage.FSender == null) tpsMessage.FSender = "";

                System.Threading.Tasks.Task.Factory.StartNew(() => ServerCore.Instance.SendMessageToMobile(tpsMessage));
            }
        }
        
        private void QueueReceiveCompleted(IAsyncResult asyncResult)
        {
            
            try
            {                
                var msg = _queue.EndReceive(asyncResult);
                if (msg.Body is TMQeJSMsg)
                {                    
                    TMQeJSMsg tmqMsg = (TMQeJSMsg) msg.Body;

                    ProcessMessage(tmqMsg);
                    // After the asynchronous receive, further messages are drained synchronously,
                    // waiting up to 5 seconds for each. When none arrives, Receive throws a
                    // timeout, which the catch ignores. A body that is not a TMQeJSMsg becomes
                    // null, and that also ends the drain.
                    while (tmqMsg != null)
                    {
                        msg = _queue.Receive(new TimeSpan(0, 0, 0, 5));
                        if (msg == null)
                        {
                            break;
                        }
                        tmqMsg = msg.Body as TMQeJSMsg;
                        ProcessMessage(tmqMsg);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Timeouts are expected from the drain loop and are not logged; other errors are.
                if (!ex.Message.Contains("Timeout"))
                {
                    ServerCore.WriteLine(ex.Message);
                }
            }            
            // Re-armed after every callback, even after an error, so receiving continues.
            _queue.BeginReceive(MessageQueue.InfiniteTimeout, null, QueueReceiveCompleted);
        }        

        public void SendMessage(TMQeJSMsg msg)
        {
            // The send queue is opened on first use. A failed Send is logged and the message is
            // dropped.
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
