/*
 * Runs the device server against real sockets and message queues. A shared fixture sets ports,
 * queues and an update folder, then starts the server once for the whole class. Tests act as
 * devices by writing length-prefixed JSON frames to the server port and reading a one-byte answer.
 * They act as the controller by sending to the out queue and reading the in queue through Expect.
 * The server and UserManager state are shared by all tests, so each test uses device names of its
 * own. Auto-configuration is exercised over UDP and file updates over a separate TCP port.
 */
using System;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using com.obvevo.Common;
using com.obvevo.XD_Server;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts one server for all tests on ports, folder and queues of their own. Devices are
    /// played by plain clients; a device on this machine is reached on the server's own port, so
    /// the device side of sending is played on another port through the listener class.
    /// </summary>
    public class XDServerFixture
    {
        /// <summary>
        /// Both queues use an XML formatter for TMQeJSMsg, so a received Body can be cast to that
        /// type.
        /// </summary>
        public readonly MessageQueue InQueue, OutQueue;

        public XDServerFixture()
        {
            // The indexer writes into the shared settings object that later lines read back
            // through XDServer.Default. All values are set before the server is created below.
            var settings = XDServer.Default;
            settings["Port"] = 19090;
            settings["AutoConfigPort"] = 19091;
            settings["AutoConfigFilePort"] = 19092;
            // Two names in different case, separated by a comma and a space. The auto-config test
            // shows that either case is accepted and that the space is dropped.
            settings["AutoConfigAccessPoint"] = "AP1, ap2";
            settings["AutoUpdatePath"] = "/tmp/xdserver-tests";
            settings["OutQueue"] = @".\private$\xdtestout";
            settings["InQueue"] = @".\private$\xdtestin";
            Directory.CreateDirectory(XDServer.Default.AutoUpdatePath);
            // Maps a device identifier to an assigned name; the auto-config test expects this name
            // back for that identifier.
            File.WriteAllText(Path.Combine(XDServer.Default.AutoUpdatePath, "devices.txt"), "known-device=eJS135\n");
            File.WriteAllText(Path.Combine(XDServer.Default.AutoUpdatePath, "update.txt"), "new firmware");
            InQueue = new MessageQueue(XDServer.Default.InQueue) { Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) }) };
            OutQueue = new MessageQueue(XDServer.Default.OutQueue) { Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) }) };
            // Drains messages left in the in queue by earlier runs. Receive throws
            // MessageQueueException once nothing arrives within 200 ms, which ends the loop.
            try
            {
                while (true) InQueue.Receive(TimeSpan.FromMilliseconds(200));
            }
            catch (MessageQueueException)
            {
            }
            // The instance is not kept; tests reach it through ServerCore.Instance. The sleep
            // gives its listeners half a second to start before any test connects.
            new ServerCore();
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// The next message on the controller's queue that fits, skipping others (pings, logons).
        /// </summary>
        public TMQeJSMsg Expect(Func<TMQeJSMsg, bool> fits, int seconds = 5)
        {
            // Polls in receives of up to one second each until the deadline. A timeout throws and
            // is swallowed. Messages that do not fit are consumed and dropped, so a later Expect
            // never sees them, and the result is null once time runs out.
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                try
                {
                    var msg = (TMQeJSMsg)InQueue.Receive(TimeSpan.FromSeconds(1)).Body;
                    if (fits(msg)) return msg;
                }
                catch (MessageQueueException)
                {
                }
            }
            return null;
        }
    }

    public class XDServerTests : IClassFixture<XDServerFixture>
    {
        private readonly XDServerFixture server;

        public XDServerTests(XDServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Sends one frame as a device: a 4-byte length in the machine's byte order, then the UTF-8
        /// JSON. Returns the first answer byte, or -1 if the server closes without answering.
        /// </summary>
        private static int Frame(COMMessage msg)
        {
            using (var client = new TcpClient("127.0.0.1", XDServer.Default.Port))
            {
                var stream = client.GetStream();
                var data = Encoding.UTF8.GetBytes(msg.ToJson());
                stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                stream.Write(data, 0, data.Length);
                return stream.ReadByte();
            }
        }

        [Fact]
        public void LogonIsAnsweredAndReportedToTheController()
        {
            // A logon is answered with 1, and the sender's address is recorded. The controller is
            // told with target 2 and the user name as data.
            Assert.Equal(1, Frame(new LogonMessage { User = "eJS201" }));
            Assert.Equal(IPAddress.Loopback, UserManager.GetAddress("eJS201"));
            Assert.NotNull(server.Expect(m => m.TargetId == 2 && m.MsgData == "eJS201"));
        }

        [Fact]
        public void DeviceMessagesReachTheControllersQueue()
        {
            var time = new DateTime(2026, 12, 14, 10, 0, 0);
            // Every field is set so the assertion below can check that each one reaches the queue
            // message. The time stamp is compared after ToLocalTime.
            Frame(new TPSMessage { FSender = "eJS202", FDoCmd = "MARK", FMsgData = "1;\"2;3\"", FTargetId = 7, FResponseId = 4, FReceiver = "ctl", FReceiverIP = "", FTimeStamp = time });
            var tps = server.Expect(m => m.DoCmd == "MARK");
            Assert.Equal(new object[] { "eJS202", "1;\"2;3\"", 7, 4, "ctl", time }, new object[] { tps.Sender, tps.MsgData, tps.TargetId, tps.ResponseId, tps.Receiver, tps.TimeStamp.ToLocalTime() });
            Assert.Equal(IPAddress.Loopback, UserManager.GetAddress("eJS202"));

            // Without a sender, the device is found by its address.
            Frame(new TPSMessage { FDoCmd = "NOSENDER", FMsgData = "", FReceiver = "", FReceiverIP = "", FTimeStamp = time });
            // With no sender, the message carries the name that UserManager holds for the loopback
            // address.
            Assert.Equal(UserManager.GetUser(IPAddress.Loopback), server.Expect(m => m.DoCmd == "NOSENDER").Sender);

            Frame(new StringMessage { Message = "battery low" });
            // A plain string message reaches the controller with target 3.
            Assert.Equal(3, server.Expect(m => m.MsgData == "battery low").TargetId);

            // A base message with an AppID the server does not handle becomes target 500, with the
            // id in its text.
            Frame(new COMMessage { AppID = 77 });
            var unknown = server.Expect(m => m.TargetId == 500);
            Assert.Equal("unknown Message: 77", unknown.MsgData);
            Assert.Equal(UserManager.GetUser(IPAddress.Loopback), unknown.Sender);
        }

        [Fact]
        public void OneByteFrameIsAPing()
        {
            // A length of 1 followed by one byte is answered with 1, with no JSON involved.
            using (var client = new TcpClient("127.0.0.1", XDServer.Default.Port))
            {
                var stream = client.GetStream();
                stream.Write(BitConverter.GetBytes(1), 0, 4);
                stream.WriteByte(1);
                Assert.Equal(1, stream.ReadByte());
            }
        }

        [Fact]
        public void ListenerFramesMessagesAndPingsToTheDevice()
        {
            // Port 0 lets the system choose a free port. ListenerThreadEx sends to that port at
            // the logged-on address, so this listener plays the device.
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            int port = ((IPEndPoint)device.LocalEndpoint).Port;
            var listener = new ListenerThreadEx(port);
            UserManager.Logon("eJS203", IPAddress.Loopback);

            // SendMessage waits for the device's answer, so it runs on another task while this
            // thread accepts and replies.
            var send = System.Threading.Tasks.Task.Run(() => listener.SendMessage(new TPSMessage { FDoCmd = "START", FReceiver = "eJS203" }, "eJS203"));
            using (var client = device.AcceptTcpClient())
            {
                var stream = client.GetStream();
                var length = new byte[4];
                stream.Read(length, 0, 4);
                var data = new byte[BitConverter.ToInt32(length, 0)];
                // Read may return fewer bytes than asked for, so this loops until the whole body
                // has arrived.
                for (int read = 0; read < data.Length; ) read += stream.Read(data, read, data.Length - read);
                Assert.Equal(120, COMMessage.FromJson<COMMessage>(data).AppID);
                Assert.Equal("START", COMMessage.FromJson<TPSMessage>(data).FDoCmd);
                stream.WriteByte(1);
            }
            // SendMessage returns 0 once the device has answered with a byte.
            Assert.Equal(0, send.Result);

            var ping = System.Threading.Tasks.Task.Run(() => listener.SendPing("eJS203"));
            using (var client = device.AcceptTcpClient())
            {
                var stream = client.GetStream();
                // A ping is the length 1 followed by one byte, five bytes in all.
                var frame = new byte[5];
                stream.Read(frame, 0, 5);
                Assert.Equal(1, BitConverter.ToInt32(frame, 0));
                stream.WriteByte(1);
            }
            Assert.Equal(0, ping.Result);
            device.Stop();

            // Sending to a name that is not logged on returns 10. A ping after the device's port
            // has closed returns 1.
            Assert.Equal(10, listener.SendMessage(new TPSMessage(), "nobody"));
            Assert.Equal(1, listener.SendPing("eJS203"));
        }

        [Fact]
        public void ControllerMessageIsKeptUntilTheDeviceAnswersAPing()
        {
            // The receiver is not logged on yet, so after a pause for the server to take the
            // message, a ping to it returns 1.
            server.OutQueue.Send(new TMQeJSMsg { Receiver = "eJS204", DoCmd = "DATA", MsgData = "kept", Sender = "ctl" });
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(1, ServerCore.Instance.SendPingToMobile("eJS204"));

            // The device logs on at this machine, where the server itself answers on its port.
            UserManager.Logon("eJS204", IPAddress.Loopback);
            // Once the device is logged on at loopback, the ping reaches the server's own port and
            // returns 0. The held message then appears on the in queue with its command intact.
            Assert.Equal(0, ServerCore.Instance.SendPingToMobile("eJS204"));
            Assert.Equal("DATA", server.Expect(m => m.MsgData == "kept").DoCmd);
        }

        [Fact]
        public void PingThreadLogsOffADeviceThatDoesNotAnswer()
        {
            // The device is logged on at the IPv6 loopback. Within 15 seconds the controller gets
            // target 3 with its name, and its address is cleared.
            UserManager.Logon("eJS205", IPAddress.IPv6Loopback);
            Assert.NotNull(server.Expect(m => m.TargetId == 3 && m.MsgData == "eJS205", 15));
            Assert.Null(UserManager.GetAddress("eJS205"));
        }

        private static string AutoConfig(string line)
        {
            // Sends the line as UTF-16 from local port 9095 and waits up to two seconds for a
            // UTF-16 reply; a timeout gives null.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9095)))
            {
                var data = Encoding.Unicode.GetBytes(line);
                udp.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, XDServer.Default.AutoConfigPort));
                udp.Client.ReceiveTimeout = 2000;
                try
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    return Encoding.Unicode.GetString(udp.Receive(ref remote));
                }
                catch (SocketException)
                {
                    return null;
                }
            }
        }

        [Fact]
        public void AutoConfigNamesDevicesOfAcceptedAccessPoints()
        {
            // A listed identifier gets its listed name, and new identifiers get eJS130, then
            // eJS131. The same identifier keeps its name on another accepted access point. Unknown
            // access points and lines without a separator get no reply, and new names are recorded
            // with their address and appended to the devices file.
            Assert.Equal("eJS135", AutoConfig("ap1;known-device"));
            Assert.Equal("eJS130", AutoConfig("AP2;new-device"));
            Assert.Equal("eJS130", AutoConfig("ap1;new-device"));
            Assert.Equal("eJS131", AutoConfig("ap1;other-device"));
            Assert.Null(AutoConfig("ap3;stranger"));
            Assert.Null(AutoConfig("no separator"));
            Assert.Equal(IPAddress.Loopback, UserManager.GetAddress("eJS130"));
            Assert.Contains("new-device=eJS130", File.ReadAllLines(Path.Combine(XDServer.Default.AutoUpdatePath, "devices.txt")));
        }

        private static byte[] RequestFile(string name)
        {
            // Sends the name as UTF-16 in a zero-padded 255-byte request. The answer's first byte
            // is taken as the content length, followed after three bytes by the content and a
            // 16-byte MD5 hash. For the 12-byte update file that makes 3 + 12 + 16 = 31 bytes. A
            // close with no data gives an empty array.
            using (var client = new TcpClient("127.0.0.1", XDServer.Default.AutoConfigFilePort))
            {
                var request = new byte[255];
                Encoding.Unicode.GetBytes(name).CopyTo(request, 0);
                var stream = client.GetStream();
                stream.Write(request, 0, request.Length);
                var answer = new byte[3];
                if (stream.Read(answer, 0, 3) == 0) return new byte[0];
                answer = answer.Concat(new byte[answer[0] + 16]).ToArray();
                for (int read = 3; read < answer.Length; ) read += stream.Read(answer, read, answer.Length - read);
                return answer;
            }
        }

        [Fact]
        public void FileUpdateSendsLengthContentAndMd5()
        {
            var answer = RequestFile("update.txt");
            var content = Encoding.UTF8.GetBytes("new firmware");
            // The length comes lowest byte first: 12, 0, 0.
            Assert.Equal(new byte[] { (byte)content.Length, 0, 0 }, answer.Take(3).ToArray());
            Assert.Equal(content, answer.Skip(3).Take(content.Length).ToArray());
            Assert.Equal(MD5.Create().ComputeHash(content), answer.Skip(3 + content.Length).ToArray());
            // A name that leads outside the update folder gets no answer.
            Assert.Empty(RequestFile("../outside.txt"));
            // A missing file ends only that request; a file being read elsewhere is still sent.
            Assert.Empty(RequestFile("missing.txt"));
            using (File.OpenRead(Path.Combine(XDServer.Default.AutoUpdatePath, "update.txt")))
                Assert.Equal(answer, RequestFile("update.txt"));
        }
    }
}
