/*
 * Report row for one heat of a dance, plus generated sample rows. NumbersAsString and P1 to P20
 * read the participants' start numbers, so Participants must be set before any of them is used.
 * GenerateSampleData fills heats through AddCouples with numbered participants that all share the
 * first couple in the context.
 */
using DataModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataModel.ReportModels
{
    public class Heat
    {
        public String Dance { get; set; }
        public int Order { get; set; }
        public int HeatNo { get; set; }
        /// <summary>
        /// Numbers are joined with five spaces, so participants 3 and 7 give "3     7".
        /// </summary>
        public String NumbersAsString { get { return String.Join("     ", Participants.Select(i => i.Number.ToString()).ToArray()); } }
        public List<Participant> Participants { get; set; }

        /// <summary>
        /// P1 to P20 give the first twenty start numbers, one per column. A slot past the end of
        /// the list returns an empty string, and numbers after the twentieth appear only in
        /// NumbersAsString.
        /// </summary>
        public String P1 { get { return Participants.Count > 0 ? Participants[0].Number.ToString() : ""; } }
        public String P2 { get { return Participants.Count > 1 ? Participants[1].Number.ToString() : ""; } }
        public String P3 { get { return Participants.Count > 2 ? Participants[2].Number.ToString() : ""; } }
        public String P4 { get { return Participants.Count > 3 ? Participants[3].Number.ToString() : ""; } }
        public String P5 { get { return Participants.Count > 4 ? Participants[4].Number.ToString() : ""; } }
        public String P6 { get { return Participants.Count > 5 ? Participants[5].Number.ToString() : ""; } }
        public String P7 { get { return Participants.Count > 6 ? Participants[6].Number.ToString() : ""; } }
        public String P8 { get { return Participants.Count > 7 ? Participants[7].Number.ToString() : ""; } }
        public String P9 { get { return Participants.Count > 8 ? Participants[8].Number.ToString() : ""; } }
        public String P10 { get { return Participants.Count > 9 ? Participants[9].Number.ToString() : ""; } }
        public String P11 { get { return Participants.Count > 10 ? Participants[10].Number.ToString() : ""; } }
        public String P12 { get { return Participants.Count > 11 ? Participants[11].Number.ToString() : ""; } }
        public String P13 { get { return Participants.Count > 12 ? Participants[12].Number.ToString() : ""; } }
        public String P14 { get { return Participants.Count > 13 ? Participants[13].Number.ToString() : ""; } }
        public String P15 { get { return Participants.Count > 14 ? Participants[14].Number.ToString() : ""; } }
        public String P16 { get { return Participants.Count > 15 ? Participants[15].Number.ToString() : ""; } }
        public String P17 { get { return Participants.Count > 16 ? Participants[16].Number.ToString() : ""; } }
        public String P18 { get { return Participants.Count > 17 ? Participants[17].Number.ToString() : ""; } }
        public String P19 { get { return Participants.Count > 18 ? Participants[18].Number.ToString() : ""; } }
        public String P20 { get { return Participants.Count > 19 ? Participants[19].Number.ToString() : ""; } }

        /// <summary>
        /// Yields nine heats: three dances with Order 1 to 3, each of which AddCouples splits into
        /// heats of 14, 14 and 2 participants.
        /// </summary>
        public static List<Heat> GenerateSampleData(ScrutinusContext data)
        {
            List<Heat> result = new List<Heat>();
            AddCouples(result, "Samba", data, 1);
            AddCouples(result, "Cha Cha", data, 2);
            AddCouples(result, "Jive", data, 3);
            return result;
        }

        private static void AddCouples(List<Heat> result, string dance, ScrutinusContext data, int order)
        {
            Heat h = null;
            int heat = 0;
            for (int i = 0; i < 30; i++)
            {
                // A new heat starts at i = 0, 14 and 28, so numbers 0–13 form heat 1, 14–27 form
                // heat 2 and 28–29 form heat 3. The first pass creates h, so h is never null when
                // it is used.
                if (i % 14 == 0)
                {
                    heat++;
                    h = new Heat { Dance = dance, HeatNo = heat, Participants = new List<Participant>(), Order = order };
                    result.Add(h);
                }
                // Every participant refers to the same first couple, and First throws when data
                // holds no couples.
                Participant p = new Participant { Couple = data.Couples.First(), Number = i };
                h.Participants.Add(p);
            }
        }
    }
}
