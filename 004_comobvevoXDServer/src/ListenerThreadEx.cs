/*
 * Exchanges length-prefixed JSON messages with mobile devices over TCP on one port, in both
 * directions. Start blocks in an accept loop and runs ReceiveMessageMulti on a task per client,
 * which reads messages until one fails. Each message is a 4-byte length followed by that many
 * bytes, and every handled message is acknowledged with one byte. Received messages become
 * TMQeJSMsg objects for ServerCore's queue, and logon-type messages register the sender's IP with
 * UserManager. SendMessage and SendPing connect to the address UserManager holds for a user on the
 * same port, returning 0 on success and nonzero otherwise.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using com.obvevo.Common;
using log4net;
using System.Reflection;

namespace com.obvevo.XD_Server
{
    class ListenerThreadEx : IListenerThread
    {
        private readonly int _port;
        private readonly TcpListener _tcpListener;
        private static readonly Encoding Encoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// The largest accepted body is 1 MiB; a header outside 0..1048576 ends the connection.
        /// </summary>
        private const int MaxMessageLength = 1 << 20;
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ListenerThreadEx(int port)
        {
            _port = port;
            _tcpListener = new TcpListener(IPAddress.Any, port);
        }
        
        public void Start()
        {            
            _tcpListener.Start();
            while (true)
            {
                var tcpClient = _tcpListener.AcceptTcpClient();
                // Start never returns, so it must run on its own thread or task.
                new System.Threading.Tasks.Task((obj) => ReceiveMessageMulti(obj as TcpClient), tcpClient).Start();
            }
        }

        public void Stop()
        {
            lock (_tcpListener)
            {
                _tcpListener.Stop();
            }
        }

        static private void ReceiveMessageMulti(TcpClient tcpClient)
        {
            // Keeps one connection open for several messages until ReceiveMessage returns false.
            while (ReceiveMessage(tcpClient))
            {
            }
            tcpClient.Close();
        }

        static private bool ReceiveMessage(TcpClient tcpClient)
        {
            try
            {
                var networkStream = tcpClient.GetStream();
                // A read that stalls for 15 seconds throws; the catch below handles it and the
                // connection ends.
                networkStream.ReadTimeout = 15000;

                int totaldata = 0;
                byte[] headerBuffer = new byte[4];
                int headerRead = networkStream.Read(headerBuffer, 0, 4);
                // Zero bytes on the first read means the peer closed the connection.
                if (headerRead == 0)
                {
                    return false;
                }
                // A network read can return fewer bytes than asked for, so the header is completed
                // in a loop.
                while (headerRead < 4)
                {
                    int read = networkStream.Read(headerBuffer, headerRead, 4 - headerRead);
                    if (read <= 0)
                    {
                        return false;
                    }
                    headerRead += read;
                }
                // The header is the body length in BitConverter's byte order, the same way
                // SendMessage writes it.
                var messageLength = BitConverter.ToInt32(headerBuffer, 0);
                if (messageLength < 0 || messageLength > MaxMessageLength)
                {
                    return false;
                }
                byte[] buffer = new byte[messageLength];
                // A length of 1 is a ping, as SendPing writes it. Its body byte is never read; one
                // byte is written back and the connection is closed.
                if (messageLength == 1)
                {
                    networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                    ServerCore.WriteLine("Ping von " + tcpClient.Client.RemoteEndPoint.ToString());
                    networkStream.Close();
                    return false;
                }
                // If the peer stops early, the loop ends and the partly filled buffer is still
                // parsed.
                while (totaldata < buffer.Length)
                {
                    int read = networkStream.Read(buffer, totaldata, buffer.Length - totaldata);
                    if (read <= 0)
                    {
                        break;
                    }
                    totaldata += read;
                }

                // Parsed once as the base type only to read AppID, then again as the concrete type
                // in each case.
                COMMessage msg = COMMessage.FromJson<COMMessage>(buffer);

                TMQeJSMsg tmqMsg = new TMQeJSMsg();
                switch (msg.AppID)
                {
                    // A logon records the user and address and is acknowledged without queuing
                    // anything.
                    case 1:
                        {
                            var logonMessage = COMMessage.FromJson<LogonMessage>(buffer);
                            var endpoint = (IPEndPoint)tcpClient.Client.RemoteEndPoint;

                            UserManager.Logon(logonMessage.User, endpoint.Address);
                            networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                            return true;
                        }
                    case 2:
                        {
                            var stringMsg = COMMessage.FromJson<StringMessage>(buffer);
                            // The string message text is used as both the data and the sender.
                            tmqMsg.TargetId = 3;
                            tmqMsg.DoCmd = "";
                            tmqMsg.MsgData = stringMsg.Message;
                            tmqMsg.TimeStamp = DateTime.Now;
                            tmqMsg.Sender = stringMsg.Message;
                            break;
                        }
                    case 120:
                        {
                            // All TPS fields are copied one-to-one, and the sender is logged on
                            // from this connection's IP so replies can reach it.
                            var tpsMessage = COMMessage.FromJson<TPSMessage>(buffer);
                            tmqMsg.DoCmd = tpsMessage.FDoCmd;
                            tmqMsg.MsgData = tpsMessage.FMsgData;
                            tmqMsg.ResponseId = tpsMessage.FResponseId;
                            tmqMsg.Sender = tpsMessage.FSender;
                            tmqMsg.TargetId = tpsMessage.FTargetId;
                            tmqMsg.TimeStamp = tpsMessage.FTimeStamp;
                            tmqMsg.ReceiverIP = tpsMessage.FReceiverIP;
                            tmqMsg.Receiver = tpsMessage.FReceiver;

                            var endpoint = (IPEndPoint)tcpClient.Client.RemoteEndPoint;
                            UserManager.Logon(tmqMsg.Sender, endpoint.Address);

                            break;
                        }
                    default:
                        {
                            // Unknown AppIDs are still queued, with TargetId 500 and the AppID in
                            // the text, for example 'unknown Message: 7'.
                            tmqMsg.DoCmd = "";
                            tmqMsg.MsgData = "unknown Message: " + msg.AppID;
                            tmqMsg.Receiver = "";
                            tmqMsg.ReceiverIP = "";
                            tmqMsg.ResponseId = 0;
                            tmqMsg.Sender = null;
                            tmqMsg.TargetId = 500;
                            tmqMsg.TimeStamp = DateTime.Now;
                            break;
                        }
                }
                if (tmqMsg.Sender == null)
                {
                    // Sender not set, try to find a user on the tcpclient
                    var endpoint = tcpClient.Client.RemoteEndPoint;
                    string userName = null;
                    if (endpoint is IPEndPoint)
                    {
                        userName = UserManager.GetUser((endpoint as IPEndPoint).Address);
                    }
                    tmqMsg.Sender = userName ?? "";
                }
                ServerCore.Instance.SendMessageToQueue(tmqMsg);

                // The acknowledgement is written only after queuing, so a peer that waits for it
                // knows the message was accepted.
                networkStream.Write(BitConverter.GetBytes(true), 0, 1);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including read timeouts and bad JSON, ends the connection without
                // an acknowledgement.
                Log.Error(ex);
                return false;
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Sends the ping frame and waits for one byte back. Returns 0 if a byte arrives, and 1 if
        /// the stream ends or anything throws; a user with no known address also reaches the catch,
        /// when the endpoint is built.
        /// </summary>
        public int SendPing(string user)
        {
            TcpClient tcpClient = new TcpClient();

            var address = UserManager.GetAddress(user);

            try
            {
                tcpClient.Connect(new IPEndPoint(address, _port));

                using (var localStream = tcpClient.GetStream())
                {
                    // BitConverter.GetBytes(1) gives the 4-byte length 1 and one body byte
                    // follows, which matches the ping branch in ReceiveMessage.
                    var dataBuffer = BitConverter.GetBytes(1);

                    localStream.Write(dataBuffer, 0, dataBuffer.Length);
                    localStream.WriteByte(1);
                    localStream.Flush();
                    if (localStream.ReadByte() == -1)
                        return 1;
                }
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine("Could not Ping User " + user + ": " + ex.Message);
                return 1;
            }
            finally
            {
                tcpClient.Close();
            }

            return 0;
        }

        /// <summary>
        /// Returns 10 when no address is known, 1 when connecting, writing or reading the
        /// acknowledgement fails, and 0 once the peer acknowledges. ServerCore treats any nonzero
        /// result as not delivered.
        /// </summary>
        public int SendMessage(COMMessage msg, string user)
        {
            TcpClient tcpClient = new TcpClient();

            var address = UserManager.GetAddress(user);
            if (address == null)
            {
                ServerCore.WriteLine("Could not find address for device " + user + " please restart ejudge on this device");
                tcpClient.Close();
                return 10;
            }

            try
            {
                tcpClient.Connect(new IPEndPoint(address, _port));

                using (var localStream = tcpClient.GetStream())
                {
                    // The body is UTF-8 JSON, so the length prefix counts bytes, not characters.
                    var dataBuffer = Encoding.GetBytes(msg.ToJson());
                    
                    var dataLength = BitConverter.GetBytes(dataBuffer.Length);
                    localStream.Write(dataLength, 0, dataLength.Length);
                    localStream.Write(dataBuffer, 0, dataBuffer.Length);
                    localStream.Flush();

                    if (localStream.ReadByte() == -1)
                        return 1;
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                Log.Error(ex.StackTrace);
                return 1;
            }
            finally
            {
                tcpClient.Close();
            }

            return 0;
        }
    }
}
