/*
 * Runs a background thread that listens for UDP broadcasts from devices joining the network and
 * gives each one a name. A packet is a UTF-16 string split on ';': the first field must match one
 * of the configured access points (or the list must contain "*"), and the second field keys a
 * persistent map from device key to name. Unknown keys get the lowest free name of the form eJS
 * followed by a number, and the map is rewritten to disk. The name is then sent back to the sender
 * on port 9095, and the login callback receives the name and the sender's address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using System.Threading;

namespace com.obvevo.XD_Server
{
    /// <summary>
    /// Ein Thread, der im Hintergrund die Geräte automatisch konfiguriert, wenn sie ins WLAN kommen.
    /// </summary>
    class AutoConfigThread
    {
        private int _currentDevice = 0;
        private readonly int _localPort;
        private readonly string _autoconfigfile;
        private readonly Thread _thread;
        /// <summary>
        /// Maps a device's key, the second packet field, to its assigned name; Run and
        /// SaveDeviceList lock on it.
        /// </summary>
        private readonly Dictionary<string, string> _deviceList; // Liste der Ids der Geräte
        private readonly Action<string, IPAddress> onLoginAction;
        private readonly Action<string> loggingAction;
	    private readonly string dataPath;

	    /// <summary>
	    /// Defaults: listen on port 9095, keep the map in deviceList.txt under the configured data
	    /// path, and start numbering at 130.
	    /// </summary>
	    public AutoConfigThread(string accessPoints, Action<string, IPAddress> onLoginAction, Action<string> loggingAction) : this(9095, "deviceList.txt", 130, accessPoints, mobileControl.mobileControlSettings.Default.DataPath, onLoginAction, loggingAction)
	    {
	    }

        private readonly int _firstDevice = 130;
        private readonly List<string> _accessPoints = new List<string>();

        public AutoConfigThread(int localPort, string configFile, int firstDevice, 
            string accessPoints, string dataPath, Action<string, IPAddress> OnLoginAction, 
            Action<string> LoggingAction)
        {
            _localPort = localPort;
            _autoconfigfile = configFile;
            _firstDevice = firstDevice;
	        this.dataPath = dataPath;
	        onLoginAction = OnLoginAction;
            loggingAction = LoggingAction;

            // Access point names are trimmed and lower-cased here, and the packet field is
            // lower-cased before comparison, so matching ignores case.
            var aPoints = accessPoints.Split(',');
            foreach (var aPoint in aPoints)
            {
                _accessPoints.Add(aPoint.Trim().ToLower());
            }

            _deviceList = new Dictionary<string, string>();
            _currentDevice = _firstDevice;

            _thread = new Thread(Run) {IsBackground = true};
            // The map is loaded before the thread starts, so the first packet already sees earlier
            // assignments.
            LoadDeviceList();
            _thread.Start();
        }

        private void LoadDeviceList()
        {
            if (!File.Exists(dataPath + "\\" + _autoconfigfile))
            {
                loggingAction.Invoke("No devices.txt found for Auto Config Thread");
                return;
            }

             var configFile = new StreamReader(dataPath+"\\" + _autoconfigfile);
            while (!configFile.EndOfStream)
            {
                var zeile = configFile.ReadLine();
                if (zeile == null) continue;
                
                // Each line has the form key=name; lines without exactly one '=' are skipped. A
                // duplicate key makes Add throw.
                var array = zeile.Split('=');
                if (array.Length != 2)
                    continue;

                _deviceList.Add(array[0], array[1]);
                int id;
                // The eJS prefix is stripped before parsing, so "eJS135" moves _currentDevice to
                // 136 when it is not already higher.
                var deviceId = array[1].StartsWith("eJS") ? array[1].Substring(3) : array[1];
                if (int.TryParse(deviceId, out id))
                {
                    if (_currentDevice <= id)
                        _currentDevice = id + 1;
                }


            }
            configFile.Close();
        }

        private void SaveDeviceList()
        {
            // Run calls this while holding the same lock; C# locks can be re-entered by the same
            // thread, so this does not block.
            lock (_deviceList)
            {
			    var streamWriter = new StreamWriter(dataPath+"\\" + _autoconfigfile);
                foreach (var s in _deviceList.Keys)
                {
                    streamWriter.WriteLine(s + "=" + _deviceList[s]);
                }
                streamWriter.Close();
            }
        }

        private string FindNextId()
        {
            // Names are searched upward from the first number, so gaps are reused: with eJS130 and
            // eJS132 taken, the result is eJS131.
            var device = _firstDevice;

            while (true)
            {
                var name = $"eJS{device}";
                if (_deviceList.ContainsValue(name))
                    device++;
                else
                    return name;
            }
        }

        /// <summary>
        /// Thread, der die UDP-Messages auf _localPort überwacht
        /// Sobald über einen der registierten Access Point ein neues Gerät sich meldet, 
        /// wird dieses automatisch konfiguriert
        /// </summary>
        private void Run()
        {
            // Broadcast is enabled, so packets sent to the broadcast address reach this socket.
            var udpClient = new UdpClient(_localPort,AddressFamily.InterNetwork) { EnableBroadcast = true };

            var remoteIPEndPoint = new IPEndPoint(IPAddress.Any, 0);

            while (true)
            {
                try
                {
                    var returnData = udpClient.Receive(ref remoteIPEndPoint);
                    var str = Encoding.Unicode.GetString(returnData, 0, returnData.Length);
                    loggingAction.Invoke($"Packet von: {remoteIPEndPoint}: {str}");

                    var teile = str.Split(';');
                    // A packet is ignored unless its first field is a listed access point or "*"
                    // is listed.
                    if (!_accessPoints.Contains(teile[0].ToLower()) && !_accessPoints.Contains("*"))
                        continue; // Nicht in Liste der Access Points enthalten

                    if (_accessPoints.Contains("*"))
                    {
                        loggingAction.Invoke("* => Accept any Access Points");
                    }


                    string deviceid;
                    // A packet with no ';' makes teile[1] throw here; the catch logs it and the
                    // loop keeps listening.
                    lock (_deviceList)
                    {
                        // A known key keeps its name, so a device gets the same name every time it
                        // joins.
                        if (_deviceList.ContainsKey(teile[1]))
                        {
                            // Gerät ist schon Vorhanden
                            deviceid = _deviceList[teile[1]];
                        }
                        else
                        {
                            deviceid = FindNextId();
                            _deviceList.Add(teile[1], deviceid);
                            SaveDeviceList();
                        }

                        SendConfig(remoteIPEndPoint, deviceid);
                        OnDeviceLogon(deviceid, remoteIPEndPoint.Address);
                    }
                }
                catch (Exception e)
                {
                    loggingAction.Invoke(e.Message);
                    loggingAction.Invoke("Error sending config" + e.Message);
                }
            }
        }

        /// <summary>
        /// Calls onLoginAction
        /// </summary>
        /// <param name="deviceName"></param>
        private void OnDeviceLogon(string deviceName, IPAddress ipAddress)
        {
            if (onLoginAction != null)
            {
                onLoginAction(deviceName, ipAddress);
            }
        }

        /// <summary>
        /// Sendet an das Gerät mitgeteilen welchen Namen es besitzt. Dies ist eine UDP-Message auf Port 9095
        /// </summary>
        /// <param name="remoteIPEndPoint"></param>
        /// <param name="device"></param>
        private void SendConfig(IPEndPoint remoteIPEndPoint, string device)
        {

            var sendConfig = new UdpClient();
            var enc = new UnicodeEncoding();

            var sendBytes = enc.GetBytes(device);

            // This sets the port on the endpoint object that Receive filled in; only its address
            // is read again before the next Receive replaces it.
            remoteIPEndPoint.Port = 9095;
            sendConfig.Send(sendBytes, sendBytes.Length, remoteIPEndPoint);
            sendConfig.Close();
            loggingAction.Invoke("Paket gesendet an: " + remoteIPEndPoint + ": " + device);
        }
    }
}
