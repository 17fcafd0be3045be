/*
 * Serves files from the auto-update directory over TCP. A client sends a file name and gets back a
 * 3-byte length, then the file contents, then an MD5 digest of those contents.
 * GenericListenerThread accepts the connections and calls HandleIncomingConnection on a thread per
 * client. That method waits for data, reads the name and hands it to SendFile.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace com.obvevo.XD_Server
{
    class FileHandler : GenericListenerThread
    {

        public FileHandler(int port) : base(port)
        {
        }

        protected override void HandleIncomingConnection(Socket socket)
        {
            int count = 0;
            // Polls every 500 ms and gives up after 21 tries, about 10.5 seconds, by closing the
            // socket.
            while (socket.Available < 1)
            {
                System.Threading.Thread.Sleep(500);
                count++;
                if (count > 20)
                {
                    socket.Close();
                    return;
                }
            }
            byte[] inBuffer = new byte[1024];
            // Reads at most 255 bytes of UTF-16 name. Unused buffer bytes stay zero and decode to
            // NUL characters, which SendFile cuts off.
            socket.Receive(inBuffer, 0, 255, SocketFlags.None);
            var filename = Encoding.Unicode.GetString(inBuffer, 0, 255);
            SendFile(socket, filename);
        }

        static byte GetHighByte2(int value)
        {
            return (byte)((value & 0xff0000) >> 16);

        }
        static byte GetHighByte(int value)
        {
            return (byte)((value & 0xff00) >> 8);

        }

        static byte GetLowByte(int value)
        {
            return (byte)(value & 0xff);
        }

        static void SendFile(Socket socket, string filename)
        {            
            int pos = filename.IndexOf('\0');
            if (pos >= 0)
                filename = filename.Substring(0, pos);
            // Both paths are made absolute, so '..' parts are resolved before the prefix check. A
            // name that lands outside the update directory closes the socket without a reply.
            var baseDirectory = Path.GetFullPath(XDServer.Default.AutoUpdatePath + "\\");
            var fullfilename = Path.GetFullPath(string.Format("{0}\\{1}", XDServer.Default.AutoUpdatePath, filename));
            if (!fullfilename.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                socket.Close();
                return;
            }
            byte[] data = new byte[2 * 1024];            
            byte[] hashBytes = new byte[2 * 1024];
            FileStream fis = new FileStream(fullfilename, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader brd = new BinaryReader(fis);
            int bytesRead = 1;

            MD5 md = MD5.Create();

            FileInfo info = new FileInfo(fullfilename);
            int length = (int)info.Length;

            // The length goes out in three bytes, low byte first: 70000 (0x011170) is sent as
            // 0x70, 0x11, 0x01.
            data[0] = GetLowByte(length);
            data[1] = GetHighByte(length);
            data[2] = GetHighByte2(length);

            socket.Send(data,0,3, SocketFlags.None);
                

            // The last Read returns 0, which sends nothing, finalizes the hash and ends the loop.
            // The 16-byte digest (HashSize 128 / 8) then follows the data.
            while (bytesRead > 0)
            {
                bytesRead = brd.Read(data, 0, data.Length);
                socket.Send(data, 0, bytesRead, SocketFlags.None);
                if (bytesRead > 0)
                    md.TransformBlock(data, 0, bytesRead, hashBytes, 0);
                else
                    md.TransformFinalBlock(data, 0, 0);
            }

            socket.Send(md.Hash, 0, md.HashSize / 8, SocketFlags.None);
            brd.Close();
            socket.Close();
        }
    }
}
