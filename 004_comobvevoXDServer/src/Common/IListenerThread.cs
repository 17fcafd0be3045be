namespace com.obvevo.Common
{
    /// <summary>
    /// Receives the devices' messages and sends messages and pings to them; the sends return 0 on
    /// success.
    /// </summary>
    public interface IListenerThread
    {
        int SendMessage(COMMessage msg, string user);
        int SendPing(string user);
        void Start();
    }
}
