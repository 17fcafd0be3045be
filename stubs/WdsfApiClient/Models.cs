// Stand-in models of the WDSF API client (see Client.cs).
using System;
using System.Collections.Generic;

namespace Wdsf.Api.Client.Models
{
    [Serializable]
    public class ParticipantCouple
    {
        public int Id { get; set; }
        public string StartNumber { get; set; }
    }

    /// <summary>
    /// Only the fields the result sender reads or writes are kept; the real participant detail
    /// carries more, such as its status.
    /// </summary>
    [Serializable]
    public class ParticipantCoupleDetail
    {
        public int Id { get; set; }
        public int CompetitionId { get; set; }
        public string CoupleId { get; set; }
        public int StartNumber { get; set; }
        public string Rank { get; set; }
        public List<Round> Rounds { get; set; } = new List<Round>();
    }

    [Serializable]
    public class Round
    {
        public string Name { get; set; }
        public List<Dance> Dances { get; set; } = new List<Dance>();
    }

    [Serializable]
    public class Dance
    {
        public string Name { get; set; }
        public List<Score> Scores { get; set; } = new List<Score>();
    }

    [Serializable]
    public abstract class Score
    {
        public int OfficialId { get; set; }
    }

    [Serializable]
    public class MarkScore : Score
    {
        public bool IsSet { get; set; }
    }

    [Serializable]
    public class OnScaleScore : Score
    {
        public decimal PB { get; set; }
        public decimal MM { get; set; }
        public decimal PS { get; set; }
        public decimal CP { get; set; }
    }

    [Serializable]
    public class OnScale2Score : Score
    {
        public decimal TQ { get; set; }
        public decimal MM { get; set; }
        public decimal CP { get; set; }
        public decimal PS { get; set; }
    }

    [Serializable]
    public class OfficialDetail
    {
        public int Id { get; set; }
        public int CompetitionId { get; set; }
        public string AdjudicatorChar { get; set; }
        public int Min { get; set; }
        public string Nationality { get; set; }
        public string Person { get; set; }
        public string Task { get; set; }
    }
}
