/*
 * Assigns names to devices that announce themselves by UDP broadcast, and keeps the assignments in
 * a key=value text file under the auto-update path. The constructor reads its settings, loads the
 * file and then starts a background thread. That thread receives each datagram and checks the
 * first field against the allowed access points. It then looks up or creates a name for the device
 * given in the second field. The name goes back to the sender by UDP, and the device is logged on
 * under it. The receive loop and SaveDeviceList both lock the shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    class AutoConfigThread
    {
        private readonly int _localPort;
        private readonly String _autoconfigfile;
        private readonly Thread _thread;
        private Dictionary<string, string> _deviceList;
        /// <summary>
        /// The constructor always replaces the 130 initializer with the AutoConfigStart setting.
        /// </summary>
        private int _firstDevice = 130;
        private int _currentDevice;
        private List<string> _accessPoints = new List<string>();

        public AutoConfigThread()
        {
            _localPort = XDServer.Default.AutoConfigPort;
            _autoconfigfile = XDServer.Default.AutoConfigFile;
            _firstDevice = XDServer.Default.AutoConfigStart;
            // Both sides are lowered, so access points match case-insensitively, and an entry '*'
            // accepts any access point; for example 'AP1, ap2' becomes ap1 and ap2.
            string[] accessPoints = XDServer.Default.AutoConfigAccessPoint.Split(',');
            foreach (var accessPoint in accessPoints)
            {
                _accessPoints.Add(accessPoint.Trim().ToLower());
            }
            _deviceList = new Dictionary<string, string>();
            _currentDevice = _firstDevice;
            _thread = new Thread(Run) { IsBackground = true };
            // The list is loaded before the thread starts, so the first request already sees the
            // saved assignments.
            LoadDeviceList();
            _thread.Start();
        }

        private void LoadDeviceList()
        {
            // A missing file leaves the list empty; the first save creates it.
            if (!File.Exists(XDServer.Default.AutoUpdatePath + "\\" + _autoconfigfile))
            {
                ServerCore.WriteLine("No devices.txt found for Auto Config thread");
                return;
            }
            StreamReader reader = new StreamReader(XDServer.Default.AutoUpdatePath + "\\" + _autoconfigfile);
            while(!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                // Each line is device=name, and lines without exactly one '=' are skipped. A
                // duplicate device key makes Add throw, which stops loading and escapes the
                // constructor.
                var splitted = line.Split('=');
                if (splitted.Length == 2)
                {
                    _deviceList.Add(splitted[0], splitted[1]);
                    int deviceId;
                    // This leaves _currentDevice one past the highest numeric name: eJS135 parses
                    // as 135, so it becomes 136 unless it was already higher.
                    var deviceNumber = splitted[1].StartsWith("eJS") ? splitted[1].Substring(3) : splitted[1];
                    if (Int32.TryParse(deviceNumber, out deviceId))
                    {
                        if (_currentDevice <= deviceId)
                            _currentDevice = deviceId +1;
                    }
                }
            }
            reader.Close();
        }

        private void SaveDeviceList()
        {
            // Run calls this while it already holds the same lock; C# locks are re-entrant, so the
            // call does not block.
            lock (_deviceList)
            {
                // Rewrites the whole file with one key=name line per entry.
                StreamWriter writer = new StreamWriter(XDServer.Default.AutoUpdatePath + "\\" + _autoconfigfile);
                foreach (string key in _deviceList.Keys)
                {
                    writer.WriteLine(key + "=" + _deviceList[key]);
                }
                writer.Close();
            }
        }

        /// <summary>
        /// Returns the lowest eJS name at or above AutoConfigStart that no device holds yet. With a
        /// start of 130 and eJS130 and eJS131 taken, it returns eJS132, and freed gaps are reused.
        /// </summary>
        private string FindNextId()
        {
            var deviceID = XDServer.Default.AutoConfigStart;
            while (true)
            {
                var devicename = "eJS" + String.Format("{0}", deviceID);
                if (_deviceList.ContainsValue(devicename))
                    deviceID++;
                else
                    return devicename;
            }
        }

        private void Run()
        {
            ServerCore.WriteLine("AutoConfigThread Listening at Port " + _localPort);
            UdpClient receiver = new UdpClient(_localPort, AddressFamily.InterNetwork);
            receiver.EnableBroadcast = true;

            // Receive fills this in with the sender's address and port.
            System.Net.IPEndPoint remoteEndPoint = new System.Net.IPEndPoint(0, 0);
            
            while (true)
            {
                try
                {
                    byte[] data = receiver.Receive(ref remoteEndPoint);
                    // The payload is UTF-16 text of the form accesspoint;device, and only the
                    // first two fields are used.
                    var line = Encoding.Unicode.GetString(data, 0, data.Length);

                    ServerCore.WriteLine("Received data from: {0}: {1}", remoteEndPoint, line);

                    var elements = line.Split(';');
                    if (elements.Length < 2)
                    {
                        // Thrown only to reach the catch below, which logs it and keeps the loop
                        // running.
                        throw new Exception("Data not correct: " + line);
                    }

                    if (_accessPoints.Contains(elements[0].ToLower()) || _accessPoints.Contains("*"))
                    {
                        if (_accessPoints.Contains("*"))
                        {
                            ServerCore.WriteLine("* => Accept any Access Points");
                        }

                        lock (_deviceList)
                        {
                            var device = elements[1];
                            string name;

                            // A known device gets its stored name again. A new device gets the
                            // next free name, which is written to the file after the reply is
                            // sent.
                            if (_deviceList.ContainsKey(device))
                            {
                                name = _deviceList[device];
                                SendConfig(remoteEndPoint, name);
                            }
                            else
                            {
                                name = FindNextId();
                                _deviceList.Add(device, name);
                                SendConfig(remoteEndPoint, name);
                                SaveDeviceList();
                            }
                            // Logon runs under the lock for both known and new devices.
                            UserManager.Logon(name, remoteEndPoint.Address);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServerCore.WriteLine(ex.Message);
                    ServerCore.WriteLine("Error sending config" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends the name as UTF-16 bytes. The port of the passed endpoint is overwritten with
        /// 9095, so the reply goes to that port on the sender's address; Receive replaces the
        /// endpoint on the next datagram.
        /// </summary>
        private static void SendConfig(IPEndPoint remoteIPEndPoint, string device)
        {
            UdpClient client = new UdpClient();
            UnicodeEncoding enc = new UnicodeEncoding();
            var bytes  = enc.GetBytes(device);
            remoteIPEndPoint.Port = 9095;
            client.Send(bytes, bytes.Length, remoteIPEndPoint);
            client.Close();
            ServerCore.WriteLine("send configuration to: " + remoteIPEndPoint + ": " + device);
        }
    }
}
