/*
 * Base class for TCP servers that run their own accept loop. The constructor starts a background
 * thread that binds to all IPv4 addresses on the given port and accepts clients forever. Each
 * accepted socket goes to a new background thread that calls the subclass's
 * HandleIncomingConnection; an exception there is logged and the socket is closed. The
 * IListenerThread send and Start members throw NotSupportedException, so instances only receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    public abstract class GenericListenerThread : IListenerThread
    {
        private readonly Thread _thread;
        private readonly int _localPort;

        protected GenericListenerThread(int localPort)
        {
            _localPort = localPort;
            // The thread starts before any subclass constructor body runs, so
            // HandleIncomingConnection must not depend on fields set there.
            _thread = new Thread(Run) {IsBackground = true};
            _thread.Start();
        }

        private void HandleConnection(Socket socket)
        {
            Thread thread = new Thread(ConnectionThread) { IsBackground = true };
            thread.Start(socket);
        }

        private void ConnectionThread(Object socket)
        {
            Socket sck = (Socket)socket;
            try
            {
                HandleIncomingConnection(sck);
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine(ex.Message);
                sck.Close();
            }
        }

        private void Run()
        {
            ServerCore.WriteLine("Listener Thread started, listening at port " + _localPort);

            try
            {
                while (true)
                {
                    // If Bind throws, the outer catch ends Run and nothing listens on the port.
                    Socket serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    IPAddress ipAddress = IPAddress.Parse("0.0.0.0");                    
                    IPEndPoint ep = new IPEndPoint(ipAddress, _localPort);
                    serverSocket.Bind(ep);
                    while (true)
                    {
                        try
                        {
                            // Listen is called again before every Accept. Errors from Accept are
                            // logged and the loop goes on.
                            serverSocket.Listen(1024);
                            Socket clientSocket = serverSocket.Accept();
                            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, false);
                            ServerCore.WriteLine("[{0}] Connection from {1}", _localPort, clientSocket.RemoteEndPoint);
                            HandleConnection(clientSocket);
                        }
                        catch (Exception ex)
                        {
                            ServerCore.WriteLine(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerCore.WriteLine(ex.Message);
            }
        }

        public int SendMessage(COMMessage msg, string user)
        {
            throw new NotSupportedException();
        }

        public int SendPing(string user)
        {
            throw new NotSupportedException();
        }

        public void Start()
        {
            throw new NotSupportedException();
        }

        protected abstract void HandleIncomingConnection(Socket socket);
    }
}
