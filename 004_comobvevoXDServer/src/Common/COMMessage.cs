using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace com.obvevo.Common
{
    /// <summary>
    /// Base of every message exchanged with the devices; AppID tells which kind it is. Each frame
    /// can be read as COMMessage first and then again as its own kind.
    /// </summary>
    public class COMMessage
    {
        public int AppID { get; set; }

        public static T FromJson<T>(byte[] data) where T : COMMessage
        {
            using (var stream = new MemoryStream(data))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public string ToJson()
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(GetType()).WriteObject(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class LogonMessage : COMMessage
    {
        public LogonMessage()
        {
            AppID = 1;
        }

        public string User { get; set; }
    }

    public class StringMessage : COMMessage
    {
        public StringMessage()
        {
            AppID = 2;
        }

        public string Message { get; set; }
    }
}
