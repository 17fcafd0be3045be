using System.Collections.Generic;
using System.Linq;
using System.Net;
using com.obvevo.XD_Server;

namespace com.obvevo.Common
{
    /// <summary>
    /// The logged-on devices: device name to IP address. Used from several threads.
    /// </summary>
    public static class UserManager
    {
        private static readonly Dictionary<string, IPAddress> Users = new Dictionary<string, IPAddress>();

        /// <summary>
        /// A device that was not logged on before is reported to the controller; a null name
        /// does nothing.
        /// </summary>
        public static void Logon(string user, IPAddress address)
        {
            if (user == null)
                return;
            bool isNew;
            lock (Users)
            {
                isNew = !Users.ContainsKey(user);
                Users[user] = address;
            }
            if (isNew)
                ServerCore.Instance.SendLogonMessage(user);
        }

        public static void Logoff(string user)
        {
            lock (Users)
            {
                Users.Remove(user);
            }
        }

        public static IEnumerable<string> GetAllUser()
        {
            lock (Users)
            {
                return Users.Keys.ToList();
            }
        }

        public static IPAddress GetAddress(string user)
        {
            lock (Users)
            {
                IPAddress address;
                return Users.TryGetValue(user, out address) ? address : null;
            }
        }

        public static string GetUser(IPAddress address)
        {
            lock (Users)
            {
                return Users.Where(u => u.Value.Equals(address)).Select(u => u.Key).FirstOrDefault();
            }
        }
    }
}
