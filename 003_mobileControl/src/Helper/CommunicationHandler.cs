/*
 * Carries all traffic between this program and the judges' devices over two message queues. Every
 * outgoing command goes through Send, which wraps a command name and a semicolon-joined data
 * string in one message addressed to one device; SendToAll and MoveJudges repeat that for each
 * judge of a competition. Incoming traffic runs in a loop started once by StartReceiving: each
 * message is read asynchronously, handed to the caller's dispatch delegate and then to Process,
 * which updates a device's state, a couple's marks or a judge's signature. The two queues are
 * static fields shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Messaging;
using com.obvevo.XD_Server;
using mobileControl.Model;

namespace mobileControl.Helper
{
    /// <summary>
    /// Talks to the devices through the XD server's queues: commands go to its OutQueue as
    /// TMQeJSMsg with the device as Receiver, and the devices' messages come from its InQueue.
    /// </summary>
    public static class CommunicationHandler
    {
        /// <summary>
        /// Created on the first Send and reused for every later one; inQueue is set only by
        /// StartReceiving.
        /// </summary>
        private static MessageQueue outQueue;
        private static MessageQueue inQueue;

        private static void Send(string deviceId, string command, string data)
        {
            // A judge without a device (null or empty DeviceId) is skipped without error, so the
            // fan-out methods reach only judges that have a device assigned.
            if (string.IsNullOrEmpty(deviceId))
                return;
            // The XML formatter for TMQeJSMsg matches the one StartReceiving sets on the incoming
            // queue, so both sides read and write the same body format.
            if (outQueue == null)
                outQueue = new MessageQueue(mobileControlSettings.Default.OutQueue) { Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) }) };
            outQueue.Send(new TMQeJSMsg { TimeStamp = DateTime.Now, Sender = "mobileControl", Receiver = deviceId, DoCmd = command, MsgData = data });
        }

        private static void SendToAll(Competition competition, string command, string data)
        {
            foreach (var judge in competition.Judges)
                Send(judge.DeviceId, command, data);
        }

        /// <summary>
        /// Fields are joined with semicolons, e.g. Join("12", 3, 1) gives "12;3;1", the format the
        /// devices split on.
        /// </summary>
        private static string Join(params object[] fields)
        {
            return string.Join(";", fields);
        }

        /// <summary>
        /// The competition's lines (competition and dances, couples, heats) and the judge's own
        /// line, one per text line (\n); start follows when asked for.
        /// </summary>
        public static void SendData(Competition competition, Judge judge, bool start)
        {
            // The competition's three files are read in the order _Wb, _Pa, _Ru, and the judge's
            // own CSV line is always appended last.
            var lines = DataModel.ReadLines(competition.Id, "_Wb.dat").Concat(DataModel.ReadLines(competition.Id, "_Pa.dat"))
                .Concat(DataModel.ReadLines(competition.Id, "_Ru.dat")).Concat(new[] { judge.GetCSVData(competition.Id) });
            // All lines travel in one DATA message, separated by \n.
            Send(judge.DeviceId, "DATA", string.Join("\n", lines));
            // START is queued after DATA on the same queue, so a device gets its data before it is
            // told to start.
            if (start)
                SendStart(judge.DeviceId, competition.Id);
        }

        public static void SendStart(string deviceId, string competitionId)
        {
            Send(deviceId, "START", competitionId);
        }

        public static void ClearDevice(string deviceId, string competitionId)
        {
            Send(deviceId, "CLEAR", competitionId);
        }

        public static void MoveJudge(string deviceId, string competitionId, int dance, int heat)
        {
            Send(deviceId, "MOVEJUDGE", Join(competitionId, dance, heat));
        }

        public static void MoveJudges(Competition competition, int dance, int heat)
        {
            foreach (var judge in competition.Judges)
                MoveJudge(judge.DeviceId, competition.Id, dance, heat);
        }

        public static void AddCouple(Competition competition, string number, int dance, int heat)
        {
            SendToAll(competition, "ADDCOUPLE", Join(competition.Id, number, dance, heat));
        }

        public static void MoveCouple(Competition competition, string number, int dance, int heat)
        {
            SendToAll(competition, "MOVECOUPLE", Join(competition.Id, number, dance, heat));
        }

        public static void RemoveCouple(Competition competition, string number, int dance)
        {
            SendToAll(competition, "REMOVECOUPLE", Join(competition.Id, number, dance));
        }

        public static void SendConfig(Competition competition)
        {
            // The strict flag is sent as 1 or 0; e.g. competition "12" with marks 1 to 10, strict,
            // gives "12;1;10;1".
            SendToAll(competition, "CONFIG", Join(competition.Id, competition.MarksFrom, competition.MarksTo, competition.MarksStrict ? 1 : 0));
        }

        /// <summary>
        /// Receives the devices' messages until the program ends; each is handled through
        /// dispatch (the window's thread), and a SIGNATURE with AutoPrint on hands the judge to
        /// print.
        /// </summary>
        public static void StartReceiving(DataModel context, Action<Action> dispatch, Action<Competition, Judge> print)
        {
            // Each call replaces inQueue and starts a new receive loop, so this is meant to run
            // once.
            inQueue = new MessageQueue(mobileControlSettings.Default.InQueue) { Formatter = new XmlMessageFormatter(new[] { typeof(TMQeJSMsg) }) };
            // Declared as null first so the lambda can refer to itself and re-arm the receive
            // below.
            AsyncCallback received = null;
            received = result =>
            {
                try
                {
                    // The body is deserialized by the formatter set above; a message that can't be
                    // read throws here and is logged by the catch.
                    var msg = (TMQeJSMsg)inQueue.EndReceive(result).Body;
                    // Process runs wherever dispatch puts it; MainWindow passes Dispatcher.Invoke,
                    // so it runs on the window's thread, where the bound lists may be changed.
                    dispatch(() => Process(context, msg, print));
                }
                catch (Exception e)
                {
                    // When dispatch runs its action synchronously, as Dispatcher.Invoke does, an
                    // exception thrown inside Process also lands here and is only logged.
                    dispatch(() => context.Log.Add(e.Message));
                }
                // Re-armed after success and failure alike, so one bad message does not stop the
                // loop.
                inQueue.BeginReceive(MessageQueue.InfiniteTimeout, null, received);
            };
            inQueue.BeginReceive(MessageQueue.InfiniteTimeout, null, received);
        }

        /// <summary>
        /// Target 2 logs a device on, target 3 off; STATE, MARK, FINAL and SIGNATURE come from the
        /// device of a judge (see the README's table).
        /// </summary>
        public static void Process(DataModel context, TMQeJSMsg msg, Action<Competition, Judge> print)
        {
            // For log-on (2) and log-off (3) MsgData holds the device name rather than split
            // fields, so it is used whole before any splitting.
            if (msg.TargetId == 2 || msg.TargetId == 3)
            {
                context.GetDevice(msg.MsgData).Online = msg.TargetId == 2;
                return;
            }
            // A null MsgData is split as an empty string.
            var data = TPSModel.Model.TPSSplitter(msg.MsgData ?? "");
            if (msg.DoCmd == "STATE")
            {
                // STATE fields by index: 0 state, 1 battery, 2 charging ("1" is true), 3 loaded
                // competition, 4 to 6 passed to UpdateState, 7 last message type; a missing or
                // non-numeric field throws out of Process.
                var device = context.GetDevice(msg.Sender);
                device.Online = true;
                device.TimeStamp = msg.TimeStamp;
                device.State = (DeviceStates)int.Parse(data[0]);
                device.Battery = int.Parse(data[1]);
                device.IsCharging = data[2] == "1";
                device.CompetitionLoaded = data[3];
                device.UpdateState(data[4], int.Parse(data[5]), int.Parse(data[6]));
                device.LastMessageType = int.Parse(data[7]);
                return;
            }
            // Every command past STATE carries the competition id in its first field;
            // SingleOrDefault throws if two competitions share that id.
            var competition = context.Competitions.SingleOrDefault(c => c.Id == data[0]);
            if (competition == null)
            {
                context.Log.Add(string.Format("{0} from {1} for unknown competition {2}", msg.DoCmd, msg.Sender, data[0]));
                return;
            }
            // SIGNATURE names its judge by sign in the second field; all other commands find the
            // judge by the sending device. Single throws when no judge or more than one matches.
            var judge = msg.DoCmd == "SIGNATURE" ? competition.Judges.Single(j => j.Sign == data[1]) : competition.Judges.Single(j => j.DeviceId == msg.Sender);
            // Any other command does nothing here, though the judge lookup above has already run
            // and may have thrown.
            switch (msg.DoCmd)
            {
                case "MARK":
                    // The couple is found by its number in the second field; fields 2 and 3 pass
                    // through unchanged to UpdateMarking.
                    competition.Couples.Single(c => c.Number == int.Parse(data[1])).UpdateMarking(competition, data[2], judge.Sign, data[3]);
                    break;
                case "FINAL":
                    // Fields 3 and 4 are parsed with the invariant culture, so "1.5" reads the
                    // same on any machine; field 5 is an integer.
                    competition.Couples.Single(c => c.Number == int.Parse(data[1])).UpdateMarkingShowFinal(competition, data[2], judge.Sign,
                        double.Parse(data[3], CultureInfo.InvariantCulture), double.Parse(data[4], CultureInfo.InvariantCulture), int.Parse(data[5]));
                    break;
                case "SIGNATURE":
                    // A throw-away Judge is built from a CSV line with the sign first and the
                    // whole raw MsgData quoted in the eighth field, and only its Signature is
                    // kept; the parsing lives in that constructor.
                    judge.Signature = new Judge(competition.Id, string.Format("{0};;;;;;0;\"{1}\";", judge.Sign, msg.MsgData)).Signature;
                    judge.SignatureReceived = true;
                    // print is called only after SignatureReceived is set, so the printed sheet
                    // sees the judge as signed.
                    if (mobileControlSettings.Default.AutoPrint)
                        print(competition, judge);
                    break;
            }
        }
    }
}
