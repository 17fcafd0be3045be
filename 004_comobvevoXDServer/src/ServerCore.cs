/*
 * Starts the servers and routes messages between devices and the message queue. The constructor
 * sets the static Instance first, because WriteLine and the threads it starts depend on it. It
 * then starts the TCP listener on a task, the UDP auto-config thread, the MSMQ receiver, the ping
 * thread and the file server. Messages that cannot be delivered are held per receiver and retried
 * in order when that device next answers a ping. WriteLine writes to the console and raises
 * NewLogMessageEvent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using com.obvevo.Common;
using System.Threading.Tasks;
using log4net;
using System.Reflection;

namespace com.obvevo.XD_Server
{
    public class ServerCore
    {
        private readonly IListenerThread listenerThread;
        private readonly MSQueueThread queueThread;
        private AutoConfigThread autoConfigThread;
        private PingThread pingThread;
        private FileHandler fileUpdateHandler;
        /// <summary>
        /// Undelivered messages per receiver name, in send order; every access locks the dictionary
        /// itself.
        /// </summary>
        private Dictionary<string, Queue<TPSMessage>> messages;
        public static ServerCore Instance { get; set; }

        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public delegate void NewLogMessageEventHandler(object sender, String message);
        public event NewLogMessageEventHandler NewLogMessageEvent;

        public ServerCore()
        {
            // Must run first, because WriteLine dereferences Instance.
            Instance = this;
            WriteLine("XD Server Version 2.3.230");
            Log.Error("Start of Server ... Log initialized");            
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            messages = new Dictionary<String, Queue<TPSMessage>>();            
            listenerThread = new ListenerThreadEx(XDServer.Default.Port);
            // ListenerThreadEx.Start blocks forever, so it runs on a task.
            Task.Factory.StartNew(() => listenerThread.Start());
            autoConfigThread = new AutoConfigThread();
            queueThread = new MSQueueThread();
            // Run only opens the queue and begins an asynchronous receive, so it returns at once.
            // If it throws, the constructor fails.
            queueThread.Run();
            pingThread = new PingThread();
            fileUpdateHandler = new FileHandler(XDServer.Default.AutoConfigFilePort);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                var exception = (Exception)e.ExceptionObject;
                WriteLine("Unhandlelt Exception: \r\n" + exception.Message + "\r\n" + exception.StackTrace);
                Log.Error("Unhandelt Exception: " + exception.Message);
                Log.Error(exception.StackTrace);
            }
        }

        void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }


        public void SendMessageToMobile(TPSMessage msg)
        {
            // Any nonzero result, including 10 for an unknown address, holds the message for a
            // later retry.
            if (listenerThread.SendMessage(msg, msg.FReceiver) != 0)
            {
                lock (messages)
                {
                    Queue<TPSMessage> queue;
                    if (!messages.ContainsKey(msg.FReceiver))
                    {
                        queue = new Queue<TPSMessage>();
                        messages.Add(msg.FReceiver, queue);
                    }
                    else
                    {
                        queue = messages[msg.FReceiver];
                    }                    
                    queue.Enqueue(msg);
                }
            }
        }

        /// <summary>
        /// Returns the ping result unchanged. When it is 0, the user's held messages are resent
        /// oldest first, and each is removed only after it is acknowledged. The first failure stops
        /// the resend so order is kept, and the entry is dropped once its queue is empty.
        /// </summary>
        public int SendPingToMobile(string user)
        {
            int recv = listenerThread.SendPing(user);
            if (recv == 0)
            {
                lock (messages)
                {
                    if (messages.ContainsKey(user))
                    {
                        var queue = messages[user];
                        while (queue.Count > 0)
                        {
                            var m = queue.Peek();
                            if (listenerThread.SendMessage(m, user) == 0)
                            {
                                queue.Dequeue();
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (queue.Count == 0)
                            messages.Remove(user);
                    }
                }

            }
            return recv;
        }
        public void SendLogonMessage(string user)
        {
            TMQeJSMsg tmqMsg = new TMQeJSMsg
            {
                TargetId = 2,
                DoCmd = "",
                MsgData = user,
                TimeStamp = DateTime.Now,
                Sender = user
            };

            SendMessageToQueue(tmqMsg);
        }
        public void SendLogoffMessage(string user)
        {
            TMQeJSMsg tmqMsg = new TMQeJSMsg
            {
                TargetId = 3,
                DoCmd = "",
                MsgData = user,
                TimeStamp = DateTime.Now,
                Sender = user
            };
            SendMessageToQueue(tmqMsg);
        }

        public void SendMessageToQueue(TMQeJSMsg msg)
        {
            queueThread.SendMessage(msg);
        }

        public static void WriteLine(string format, params object[] parameter)
        {
            // Without parameters the text is printed as is, so braces in a plain message need no
            // escaping; with parameters it is a format string.
            string message = parameter.Length == 0 ? format : string.Format(format, parameter);
            Console.WriteLine(message);
            // Instance must already be set, so the first call can come only after the constructor
            // starts.
            if (Instance.NewLogMessageEvent != null)
            {
                Instance.NewLogMessageEvent(Instance,message);
            }            
        }
    }
}
