using System;
using log4net;

namespace com.obvevo.XD_Server
{
    static class Program
    {
        static void Main(String[] args)
        {
            new ServerCore();
        }
    }
}
