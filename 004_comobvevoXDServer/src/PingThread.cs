/*
 * Every 10 seconds, pings each known user through ServerCore. A user who fails the ping is logged
 * off in UserManager, and a message shaped like ServerCore.SendLogoffMessage (TargetId 3, sender
 * and data set to the user) is queued. A successful ping also lets ServerCore resend messages held
 * back for that user.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.obvevo.Common;

namespace com.obvevo.XD_Server
{
    class PingThread
    {
        public PingThread()
        {
            new Thread(Run){IsBackground = true}.Start();
        }

        private static void Run()
        {
            
            ServerCore.WriteLine("PingThread started");
            while (true)
            {
                Thread.Sleep(10000);
                // Loops over a copy, so logoffs made inside the loop do not disturb the
                // enumeration.
                List<String> users = new List<string>(UserManager.GetAllUser());
                foreach(var user in users)
                {
                    if (ServerCore.Instance.SendPingToMobile(user) == 0)
                        continue;
                    // if the user did not reply to the ping, set him to offline and send it to the controller                    
                    TMQeJSMsg tmqMsg = new TMQeJSMsg
                                        {
                                            TargetId = 3,
                                            DoCmd = "",
                                            MsgData = user,
                                            TimeStamp = DateTime.Now,
                                            Sender = user
                                        };
                    UserManager.Logoff(user);
                    ServerCore.Instance.SendMessageToQueue(tmqMsg);
                }                
            }
        }
    }
}
