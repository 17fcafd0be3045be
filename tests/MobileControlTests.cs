/*
 * Tests the mobile controller's data model and message handling against a test data folder and two
 * local private message queues. The constructor points the shared default settings at this folder
 * and these queues, turns encryption and printing off, empties the out queue and loads the
 * competitions. Every test therefore starts from the same files and a clean queue. Commands are
 * read back from the out queue. Device messages are fed straight to CommunicationHandler.Process,
 * or once through the in queue, and their effect is checked on devices, judges, couples and saved
 * files.
 */
extern alias mobile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using mobile::mobileControl;
using mobile::mobileControl.Helper;
using mobile::mobileControl.Model;
using mobile::mobileControl.ViewModels;
using Xunit;
using Message = mobile::com.obvevo.XD_Server.TMQeJSMsg;
using MobileModel = mobile::mobileControl.Model.DataModel;

namespace Tests
{
    /// <summary>
    /// The controller's parts that touch no WPF type, on a data folder with a qualifying round
    /// (competition 1, judges A and B on eJS130 and eJS131) and a final (competition 2).
    /// </summary>
    public class MobileControlTests
    {
        private readonly string folder = TestData.NewFolder("mobiledata");
        private readonly MobileModel context = new MobileModel();
        /// <summary>
        /// Read side of the queue the controller sends to; its XML formatter names the Message type
        /// so that bodies come back as Message.
        /// </summary>
        private readonly MessageQueue outQueue;

        public MobileControlTests()
        {
            // Default is one shared settings object, so every value a test may change, such as
            // UseEncryption, is set again here before each test.
            var settings = mobileControlSettings.Default;
            settings.DataPath = folder;
            settings.PathToTPSSettings = folder;
            settings.UseEncryption = false;
            settings.AutoPrint = false;
            settings.OutQueue = @".\private$\mctestout";
            settings.InQueue = @".\private$\mctestin";
            outQueue = new MessageQueue(settings.OutQueue) { Formatter = new XmlMessageFormatter(new[] { typeof(Message) }) };
            // Without draining, messages left over from an earlier run would show up in
            // CommandsReachTheServersQueue.
            Drain(outQueue);
            context.LoadCompetitions();
        }

        /// <summary>
        /// Receives until no message arrives within 500 ms. Receive then throws
        /// MessageQueueException, which ends the loop, as does any other queue error, and the
        /// messages read so far are returned.
        /// </summary>
        private static List<Message> Drain(MessageQueue queue)
        {
            var result = new List<Message>();
            try
            {
                while (true) result.Add((Message)queue.Receive(TimeSpan.FromMilliseconds(500)).Body);
            }
            catch (MessageQueueException)
            {
            }
            return result;
        }

        /// <summary>
        /// Indexes 0 and 1 follow the load order, which the first test expects to be ids 1 and 2.
        /// </summary>
        private Competition Qualification
        {
            get { return context.Competitions[0]; }
        }

        private Competition Final
        {
            get { return context.Competitions[1]; }
        }

        [Fact]
        public void LoadsCompetitionsAndReportsBrokenLines()
        {
            Assert.Equal(new[] { "1", "2" }, context.Competitions.Select(c => c.Id).ToArray());
            Assert.Equal(new object[] { 1, "Standard", 2, 3, true }, new object[] { Qualification.Type, Qualification.Section, Qualification.MarksFrom, Qualification.MarksTo, Qualification.MarksStrict });
            Assert.Equal(new[] { "SW", "TG" }, Qualification.Dances.Select(d => d.Code).ToArray());
            Assert.Equal(new[] { 11, 12, 13 }, Qualification.Couples.Select(c => c.Number).ToArray());
            Assert.Equal("eJS131", Qualification.Judges[1].DeviceId);
            Assert.Equal(2, Qualification.HeatStrings.Count);
            Assert.True(Final.Couples[0].SumMarking.ContainsKey("CC"));
            Assert.Single(Final.Judges);
            // Two log entries are expected for lines in the data folder that could not be read.
            Assert.Equal(2, context.Log.Count);
        }

        [Fact]
        public void CommandsReachTheServersQueue()
        {
            var judge = Qualification.Judges[0];
            // Each command goes to the device of every judge of the competition, except SendData
            // and ClearDevice, which address one device. SendData with true sends DATA and then
            // START.
            CommunicationHandler.SendData(Qualification, judge, true);
            CommunicationHandler.ClearDevice(judge.DeviceId, "1");
            CommunicationHandler.MoveJudges(Qualification, 2, 1);
            CommunicationHandler.AddCouple(Qualification, "14", 1, 2);
            CommunicationHandler.MoveCouple(Qualification, "13", 2, 1);
            CommunicationHandler.RemoveCouple(Qualification, "12", 1);
            CommunicationHandler.SendConfig(Qualification);
            var sent = Drain(outQueue);
            Assert.Equal(new[]
            {
                "eJS130 DATA", "eJS130 START 1", "eJS130 CLEAR 1", "eJS130 MOVEJUDGE 1;2;1", "eJS131 MOVEJUDGE 1;2;1",
                "eJS130 ADDCOUPLE 1;14;1;2", "eJS131 ADDCOUPLE 1;14;1;2", "eJS130 MOVECOUPLE 1;13;2;1", "eJS131 MOVECOUPLE 1;13;2;1",
                "eJS130 REMOVECOUPLE 1;12;1", "eJS131 REMOVECOUPLE 1;12;1", "eJS130 CONFIG 1;2;3;1", "eJS131 CONFIG 1;2;3;1"
            }, sent.Select(m => (m.Receiver + " " + m.DoCmd + " " + (m.DoCmd == "DATA" ? "" : m.MsgData)).Trim()).ToArray());
            // The DATA body has ten lines, and its first line equals the first line of 1_Wb.dat.
            // Field 8, counted from zero, of its last line holds 1234, the PIN that judge A reads
            // back in the results test.
            var data = sent[0].MsgData.Split('\n');
            Assert.Equal(File.ReadAllLines(Path.Combine(folder, "1_Wb.dat"))[0], data[0]);
            Assert.Equal(3 + 4 + 2 + 1, data.Length);
            Assert.Equal("1234", TPSModel.Model.TPSSplitter(data.Last())[8]);
        }

        /// <summary>
        /// Builds a message as the server would deliver it and hands it straight to Process, so no
        /// queue is involved. The target defaults to 0.
        /// </summary>
        private void Process(string sender, string command, string data, int target = 0)
        {
            CommunicationHandler.Process(context, new Message { Sender = sender, DoCmd = command, MsgData = data, TargetId = target, TimeStamp = DateTime.Now }, null);
        }

        [Fact]
        public void DeviceMessagesUpdateDevicesJudgesAndCouples()
        {
            // An empty command whose data names the device, with target 2, registers the device
            // and marks it online. Target 3, sent later, marks it offline.
            Process("eJS130", "", "eJS130", 2);
            Assert.True(context.Devices.Single().Online);
            // The eight STATE fields come back, in the order asserted below, as state, battery 80,
            // charging, competition 1, a text built from SW, heat 2 and marks 3, and last message
            // type 11.
            Process("eJS130", "STATE", "5;80;1;1;SW;2;3;11");
            var device = context.Devices.Single();
            Assert.Equal(new object[] { DeviceStates.MarkingQualification, 80, true, "1", "SW, Heat 2, Marks 3", 11 },
                new object[] { device.State, device.Battery, device.IsCharging, device.CompetitionLoaded, device.Statetext, device.LastMessageType });

            Process("eJS130", "MARK", "1;11;SW;X");
            Process("eJS130", "MARK", "1;11;TG;X");
            Process("eJS131", "MARK", "1;11;SW;X");
            Process("eJS130", "MARK", "1;12;SW;2");
            var couple = Qualification.Couples[0];
            // Couple 11 has crosses from A in SW and TG and from B in SW, so A counts 2, B counts
            // 1 and the total is 3. The 2 that A gives couple 12 does not count for couple 11.
            Assert.Equal(new[] { 2, 1 }, new[] { couple.SumMarking["all"]["A"], couple.SumMarking["all"]["B"] });
            Assert.Equal(3, couple.TotalSumMarks);
            // A cross sent again, or a help mark over it, counts once; a 1 over a cross takes it back.
            Process("eJS130", "MARK", "1;11;SW;X");
            Process("eJS130", "MARK", "1;11;SW;L");
            Process("eJS130", "MARK", "1;11;TG;1");
            Assert.Equal(new[] { 1, 2 }, new[] { couple.SumMarking["all"]["A"], couple.TotalSumMarks });
            couple.ClearMarking();
            Process("eJS130", "MARK", "1;11;SW;X");
            // After ClearMarking the count starts again from zero, so one cross gives 1.
            Assert.Equal(1, couple.TotalSumMarks);
            // The value 2 that judge A sent for couple 12 in the first dance comes back in Others.
            Assert.Equal(2, Qualification.Couples[1].GetResult(Qualification.Dances[0], Qualification.Judges[0]).Others);

            // A final message from eJS132 for competition 2, couple 21, dance CC. The test expects
            // 1 counted in SumMarking for judge A and 2.25 kept in MarkingsB.
            Process("eJS132", "FINAL", "2;21;CC;1.5;2.25;1");
            Assert.Equal(1, Final.Couples[0].SumMarking["CC"]["A"]);
            Assert.Equal(2.25, Final.Couples[0].MarkingsB["A"]);

            // The signature for judge B lists two segments of four numbers each: 1, 2, 3, 4 is the
            // first and 5, 6, 7, 8 the second, giving X1 1 and Y2 8.
            Process("eJS130", "SIGNATURE", "1;B;2;1;2;3;4;5;6;7;8");
            var judge = Qualification.Judges[1];
            Assert.True(judge.SignatureReceived);
            Assert.Equal(new[] { 1.0, 8.0 }, new[] { judge.Signature[0].X1, judge.Signature[1].Y2 });

            Process("eJS130", "", "eJS130", 3);
            Assert.False(device.Online);
            // A message for an unknown competition is not thrown but written to the log.
            Process("eJS130", "MARK", "9;11;SW;X");
            Assert.Contains(context.Log, l => l.Contains("unknown competition 9"));
        }

        [Fact]
        public void MessagesAreReceivedFromTheServersQueue()
        {
            // The dispatcher delegate runs each handler at once on the receiving thread. The loop
            // below waits up to fifty times 100 ms for the device to appear.
            CommunicationHandler.StartReceiving(context, action => action(), null);
            new MessageQueue(mobileControlSettings.Default.InQueue).Send(new Message { TargetId = 2, MsgData = "eJS140", DoCmd = "", Sender = "eJS140" });
            for (int i = 0; i < 50 && !context.Devices.Any(); i++) Thread.Sleep(100);
            Assert.True(context.Devices.Single(d => d.Id == "eJS140").Online);
        }

        [Fact]
        public void ResultsAreSavedPlainAndEncryptedAndJudgesReadBack()
        {
            Process("eJS130", "MARK", "1;11;SW;X");
            Process("eJS130", "MARK", "1;11;TG;L");
            // In the plain file, the line of couple 11 holds each judge's marks per dance in
            // quotes, A with X and L and B empty. Couple 13 has no marks.
            Qualification.SaveResults();
            var lines = File.ReadAllLines(Path.Combine(folder, "1_Wt.dat"));
            Assert.Equal("11;2;A;\"X;L;\";10;B;\";;\";0", lines[0]);
            Assert.Equal("13;2;A;\";;\";0;B;\";;\";0", lines[2]);

            // Settings are shared, but the constructor sets UseEncryption back to false for the
            // next test.
            mobileControlSettings.Default.UseEncryption = true;
            Qualification.SaveResults();
            // The encrypted file is read with the system default encoding, and its first line is a
            // plain marker.
            lines = File.ReadAllLines(Path.Combine(folder, "1_Wt.dat"), Encoding.Default);
            Assert.Equal("use encryption", lines[0]);
            Assert.Equal("23>", lines[1].Substring(0, 3));

            var judge = Qualification.Judges[0];
            judge.Signature.Add(new Coordinate { X1 = 1, Y1 = 2, X2 = 3, Y2 = 4 });
            // GetCSVData and the Judge constructor round-trip sign, device, PIN and signature
            // points. An empty quoted PIN field reads back as an empty string.
            var reread = new Judge("1", judge.GetCSVData("1"));
            Assert.Equal(new object[] { "A", "eJS130", "1234", 4.0 }, new object[] { reread.Sign, reread.DeviceId, reread.Pin, reread.Signature.Single().Y2 });
            Assert.Equal("", new Judge("1", "B;Boris;Bauer;AUT;W;eJS131;1;\"\"").Pin);

            // The saved selection comes back through the main window's start steps.
            File.WriteAllLines(Path.Combine(folder, "1_Devices.dat"), new[] { "eJS131" });
            var restarted = new MobileModel();
            restarted.LoadCompetitions();
            foreach (var competition in restarted.Competitions)
                competition.ReadSelectedDevices(restarted);
            Assert.Equal("eJS131", restarted.Competitions[0].SelectedDevices.Single().Id);
        }

        [Fact]
        public void EditJudgesKeepsPinsAndMakesNewUniqueOnes()
        {
            // S has only the task TL, so it is not among the judges. A and C share PIN 4711 in the
            // PIN file.
            File.WriteAllLines(Path.Combine(folder, "_VaFu.Dat"), new[] { "A;Adam;Ahrens;GER;1;WR", "B;Boris;Bauer;AUT;2;WR,CM", "S;Sam;Speaker;GER;3;TL", "C;Cleo;Claus;SUI;4;WR" });
            File.WriteAllLines(Path.Combine(folder, "PinsJudges.csv"), new[] { "A;(A) - Adam Ahrens;4711;", "C;(C) - Cleo Claus;4711;" });
            var model = new EditOfficalsViewModel { PinLength = 4 };
            model.ImportDirectoryName = folder;
            // A keeps its PIN from the file, while C's duplicate is replaced so that all three
            // PINs differ. New PINs have PinLength digits, here 1000 to 9999.
            Assert.Equal(new[] { "A", "B", "C" }, model.Judges.Select(j => j.Sign).ToArray());
            Assert.Equal("4711", model.Judges[0].Pin);
            Assert.Equal(3, model.Judges.Select(j => j.Pin).Distinct().Count());
            Assert.All(model.Judges, j => Assert.InRange(int.Parse(j.Pin), 1000, 9999));
            // New PINs mark the data as changed. Setting the folder again reloads A's PIN from the
            // file. Only ImportJudgesCommand writes the file and clears the flag, after which the
            // second line holds B's PIN.
            Assert.True(model.DataChanged);
            model.ImportDirectoryName = folder;
            Assert.Equal(new[] { "A", "B", "C" }, model.Judges.Select(j => j.Sign).ToArray());
            Assert.Equal("4711", model.Judges[0].Pin);
            model.ImportJudgesCommand.Execute(null);
            Assert.False(model.DataChanged);
            Assert.Equal(model.Judges[1].Pin, File.ReadAllLines(Path.Combine(folder, "PinsJudges.csv"))[1].Split(';')[2]);
        }

        [Fact]
        public void DevicesAreSelectedAndLoggedOnByAutoConfiguration()
        {
            var model = new SelectDevicesViewModel();
            var a = context.GetDevice("eJS130");
            var b = context.GetDevice("eJS131");
            model.Devices.Add(a);
            model.Devices.Add(b);
            model.SelectionListAdd.Add(b);
            // AddSelectedCommand moves the devices listed in SelectionListAdd into
            // SelectedDevices, and RemoveSelectedCommand takes those in SelectionListRemove out
            // again.
            model.AddSelectedCommand.Execute(null);
            Assert.Equal(new[] { b }, model.SelectedDevices.ToArray());
            model.SelectionListRemove.Add(b);
            model.RemoveSelectedCommand.Execute(null);
            Assert.Empty(model.SelectedDevices);

            // The auto-configuration listener on port 19095 reports each device it names through
            // the callback, which here marks the device online. The sleep gives the listener time
            // to start.
            new mobile::com.obvevo.XD_Server.AutoConfigThread(19095, "deviceList.txt", 150, "ap1", folder, (name, address) => context.GetDevice(name).Online = true, message => { });
            Thread.Sleep(500);
            using (var udp = new UdpClient())
            {
                // The request is UTF-16 text made of ap1 and the serial, separated by a semicolon.
                var request = Encoding.Unicode.GetBytes("ap1;serial-7");
                udp.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 19095));
            }
            // Waits up to five seconds. The test then expects the serial stored as serial-7=eJS150
            // in the device list file.
            for (int i = 0; i < 50 && !context.Devices.Any(d => d.Id == "eJS150"); i++) Thread.Sleep(100);
            Assert.True(context.GetDevice("eJS150").Online);
            Assert.Equal("serial-7=eJS150", File.ReadAllText(Path.Combine(folder, "deviceList.txt")).Trim());
        }
    }
}
