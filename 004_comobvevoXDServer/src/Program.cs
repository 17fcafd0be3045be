/*
 * Configures logging and starts ServerCore, then blocks forever because every server thread is a
 * background thread.
 */
using System;
using log4net;

namespace com.obvevo.XD_Server
{
    static class Program
    {
        static void Main(String[] args)
        {
            log4net.Config.XmlConfigurator.Configure();
            new ServerCore();
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
