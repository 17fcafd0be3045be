/*
 * Uploads one round's results to the WDSF API for a competition whose external id must be numeric.
 * SendResult first registers officials and couples that lack a WDSF id, storing each returned id
 * locally and saving the context. It then fetches the competition's WDSF couples and, when the
 * round has markings, rebuilds each qualified couple's entry for this round with per-dance judge
 * scores. The score shape follows the round's marking input type. Registration failures go into a
 * text log that SendResult returns; the log lives as long as the instance, so text from earlier
 * calls stays in later returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataModel;
using DataModel.Models;
using Wdsf.Api.Client.Models;
using Round = DataModel.Models.Round;
using Dance = Wdsf.Api.Client.Models.Dance;

namespace General.WdsfApi
{
  public  class WdsfResultSender
    {
      private readonly Wdsf.Api.Client.Client _apiClient;
      private readonly StringBuilder _log;
      /// <summary>
      /// Set by SendResult and read by RegisterParticipant and RegisterOfficial, so SendResult must
      /// run before either of them.
      /// </summary>
      private int _wdsfId;
      private readonly ScrutinusContext _context;
      private readonly IStatusReporter _statusReporter;
      
      public WdsfResultSender(Wdsf.Api.Client.Client apiClient,ScrutinusContext context,IStatusReporter status)
      {
          _apiClient = apiClient;
          _context = context;
          _statusReporter = status;
          _log = new StringBuilder();
      }

      /// <summary>
      /// Example: an external id of "abc" fails to parse, so only the non-numeric message is
      /// returned and nothing is sent to the API.
      /// </summary>
      public string SendResult(int roundId)
      {
           Round round = _context.Rounds.Single(r => r.Id == roundId);
           _wdsfId = 0;
           if (!int.TryParse(round.Competition.ExternalId, out _wdsfId))
           {
                _log.AppendLine("WDSF Competition Id not correctly set in competition data. The value is not numeric");
                return _log.ToString();
           }

            // Officials are registered before couples, and both happen before any result upload,
            // so the new ids exist when scores reference them.
            CheckOfficialsRegistered(round);
            CheckParticipantsRegistered(round);
            // Fetched after registration, so couples registered in this call are found.
            IList<ParticipantCouple> wdsfParticipants = _apiClient.GetCoupleParticipants(_wdsfId);
            UpdateResults(round,wdsfParticipants);
          return _log.ToString();
      }

      /// <summary>
      /// Does nothing when the round has no markings; otherwise sends one update call per qualified
      /// couple.
      /// </summary>
      private void UpdateResults(Round round, IList<ParticipantCouple> participants)
      {

          //check there are markings to update
          if ( _context.Markings.Any(p=>p.Round.Id == round.Id))
          {
              int count = participants.Count;
              int i = 0;

              string roundName = GetWdsfRoundName(round);

              foreach (Qualified qualified in round.Qualifieds)
              {
                  // The progress maximum is the number of WDSF couples, while the loop counts the
                  // round's qualifieds from zero.
                  _statusReporter.ReportStatus("Sending Results for couples", i, count);
                  i++;

                  //Get Wdsf data
                  ParticipantCouple wdsfParticipant = participants.Single(p => p.StartNumber == qualified.Participant.Number.ToString());
                  ParticipantCoupleDetail wdsfResult = _apiClient.GetCoupleParticipant(wdsfParticipant.Id);

                  // Removing any existing round with the same name makes a resend replace the
                  // round rather than add a second one; SingleOrDefault throws if two already
                  // share the name.
                  Wdsf.Api.Client.Models.Round existingRound = wdsfResult.Rounds.SingleOrDefault(a => a.Name == roundName);
                  if (existingRound != null)
                  {
                      wdsfResult.Rounds.Remove(existingRound);
                  }

                  Wdsf.Api.Client.Models.Round wdsfRound = new Wdsf.Api.Client.Models.Round {Name = roundName};



                  // A rank is written only for a positive PlaceFrom; otherwise the rank already
                  // held by WDSF is kept.
                  if (qualified.Participant.PlaceFrom.HasValue && qualified.Participant.PlaceFrom.Value > 0)
                  {
                      wdsfResult.Rank = qualified.Participant.PlaceFrom.Value.ToString();
                  }

                  foreach (DanceInRound danceRound in round.DancesInRound)
                  {
                      var wdsfDance = new Dance {Name = danceRound.Dance.DanceName};
                      wdsfRound.Dances.Add(wdsfDance);

                      // Any other marking type adds the dance with no scores.
                      switch (round.MarksInputType)
                      {
                          case MarkingTypes.MarkForCouple:
                              UpdateMarking(wdsfDance, round, danceRound, qualified.Participant);
                              break;
                          case MarkingTypes.Dance_PCMC:
                              UpdateScoreV1(wdsfDance, round, danceRound, qualified.Participant);
                              break;
                          case MarkingTypes.Final_TQMMCPPS:
                              UpdateScoreV2(wdsfDance, round, danceRound, qualified.Participant);
                              break;
                      }
                  }
                  wdsfResult.Rounds.Add(wdsfRound);
                  _apiClient.UpdateCoupleParticipant(wdsfResult);
              }
          }
   
      }

      /// <summary>
      /// Judges are officials with role id 1, which RegisterOfficial sends as "Adjudicator". Each
      /// marking fills only the one component chosen by MarkingComponent: 1 TQ, 2 MM, 3 CP, 4 PS.
      /// Any other value adds a score that carries just the official id.
      /// </summary>
      private void UpdateScoreV2(Dance wdsfDance, Round round, DanceInRound danceRound, Participant participant)
      {
          foreach (OfficialInCompetition judge in round.Competition.Officials.Where(o => o.Role.Id == 1))
          {
              // SingleOrDefault throws if one judge has two markings for the same dance, round and
              // couple.
              Marking marking = _context.Markings.SingleOrDefault(m => m.Judge.Id == judge.Official.Id && m.Dance.Id == danceRound.Dance.Id
                                                                       && m.Round.Id == round.Id 
                                                                       && m.Participant.Id == participant.Id );

              // A judge without a marking, or without a numeric external id, gives no score.
              int officialExtId;
              if (marking == null || !int.TryParse(judge.ExternalId, out officialExtId))
                  continue;
              var score = new OnScale2Score {OfficialId = officialExtId};
              switch (marking.MarkingComponent) {
                  case 1:
                      score.TQ = (decimal) marking.Mark20;
                      break;
                  case 2:
                      score.MM = (decimal) marking.Mark20;
                      break;
                  case 3:
                      score.CP = (decimal) marking.Mark20;
                      break;
                  case 4:
                      score.PS = (decimal) marking.Mark20;
                      break;                 
              

              }
              wdsfDance.Scores.Add(score);
          }
      }

      /// <summary>
      /// Maps the four marks in a fixed order: MarkA to PB, MarkB to MM, MarkC to PS and MarkD to
      /// CP.
      /// </summary>
      private void UpdateScoreV1(Dance wdsfDance, Round round, DanceInRound danceRound,Participant participant)
      {
          foreach (OfficialInCompetition judge in round.Competition.Officials.Where(o=>o.Role.Id == 1))
          {
              Marking marking =
                  _context.Markings.SingleOrDefault(
                      m => m.Judge.Id == judge.Official.Id && m.Dance.Id == danceRound.Dance.Id && m.Round.Id == round.Id && m.Participant.Id == participant.Id);
              int officialExtId;
              if (marking == null || !int.TryParse(judge.ExternalId, out officialExtId))
                  continue;
              var score = new OnScaleScore { OfficialId = officialExtId , PB = (decimal)marking.MarkA, MM = (decimal)marking.MarkB, PS = (decimal)marking.MarkC, CP = (decimal)marking.MarkD};
              wdsfDance.Scores.Add(score);
          }
      }

      /// <summary>
      /// Unlike the score variants, a judge with no marking still gets an entry; only a non-numeric
      /// external id skips the judge.
      /// </summary>
      private void UpdateMarking(Dance wdsfDance, Round round, DanceInRound danceRound, Participant participant)
      {
          foreach (OfficialInCompetition judge in round.Competition.Officials.Where(o=>o.Role.Id == 1))
          {
              Marking marking =
                  _context.Markings.SingleOrDefault(
                      m => m.Judge.Id == judge.Official.Id && m.Dance.Id == danceRound.Dance.Id && m.Round.Id == round.Id && m.Participant.Id == participant.Id);
              int officialExtId;
              if (!int.TryParse(judge.ExternalId, out officialExtId))
                  continue;
              // Example: a marking with Mark 0, or no marking at all, gives IsSet false.
              var score = new MarkScore {OfficialId = officialExtId, IsSet = marking != null && marking.Mark > 0};
              wdsfDance.Scores.Add(score);
          }
      }

      /// <summary>
      /// The order of checks matters: round number 1 is always "1", even if it is also the final or
      /// a redance.
      /// </summary>
      private string GetWdsfRoundName(Round round)
      {
          if (round.Number == 1)
              return "1";
          if (round.IsRedanceRound)
              return "R";
          if (round.RoundType.IsFinal)
              return "F";
          // Example: in a competition that has a redance round, a plain round numbered 3 is sent
          // as "2"; without a redance it stays "3".
          if (round.Competition.Rounds.Any(r=>r.RoundType.Id == (int)RoundTypes.Redance))
          {
              return (round.Number - 1).ToString();   
          }

          return round.Number.ToString();
      }

      /// <summary>
      /// Only couples with a null or empty external id are registered; the others are taken as
      /// already known to WDSF.
      /// </summary>
      private void CheckParticipantsRegistered(Round round)
      {

          int i = 0;
          int count = round.Qualifieds.Count;
          foreach (Qualified participant in round.Qualifieds)
          {
              _statusReporter.ReportStatus("Registering Couples", i, count);
              i++;
              if (string.IsNullOrEmpty(participant.Participant.ExternalId))
              {
                  RegisterParticipant(participant.Participant);
              }
          }
          
      }

      /// <summary>
      /// The save returns only a location, so a second Get on that URI is needed to learn the new
      /// id.
      /// </summary>
      private void RegisterParticipant(Participant participant)
      {
         ParticipantCoupleDetail participantDetail = new ParticipantCoupleDetail
         {
            CompetitionId = _wdsfId,
            CoupleId = participant.Couple.ExternalId,
            StartNumber = participant.Number         
         };
          try
          {
              Uri uri = _apiClient.SaveCoupleParticipant(participantDetail);
              participantDetail = _apiClient.Get<ParticipantCoupleDetail>(uri);
              participant.ExternalId = participantDetail.Id.ToString();
              // Changes are saved per couple, so couples registered before a later failure keep
              // their ids.
              _context.SaveChanges();
          }
          catch (Exception ex)
          {
              // On failure the external id stays empty, so the next SendResult call tries this
              // couple again.
              Log(ex.Message);
          }
      }


      /// <summary>
      /// Only a null external id triggers registration here; an empty string counts as registered,
      /// unlike the couple check.
      /// </summary>
      private void CheckOfficialsRegistered(Round round)
      {
          int i = 0;
          int count = round.Competition.Officials.Count;
          foreach (OfficialInCompetition official in round.Competition.Officials)
          {
              _statusReporter.ReportStatus("Registering Officials", i, count);
              i++;
              if (official.ExternalId == null)
              {
                  RegisterOfficial(official);
              }
          }
      }

      private void RegisterOfficial(OfficialInCompetition officialCompetition)
      {
       var officialDetail = new OfficialDetail
       {
         CompetitionId = _wdsfId,
         AdjudicatorChar = officialCompetition.Official.Sign,
         Min = officialCompetition.Official.MIN.HasValue? officialCompetition.Official.MIN.Value:0 ,
         Nationality= officialCompetition.Official.Country,
         Person= officialCompetition.Official.NiceName
       };

         // Roles other than 1 and 2 are sent with no task set.
         if (officialCompetition.Role.Id == 1)
         {
             officialDetail.Task = "Adjudicator";
         }

         if (officialCompetition.Role.Id == 2)
         {
             officialDetail.Task = "Chairman";
         }

         try
         {
             Uri uri = _apiClient.SaveOfficial(officialDetail);
             var result = _apiClient.Get<OfficialDetail>(uri);
             officialCompetition.ExternalId = result.Id.ToString();
             _context.SaveChanges();
         }
         catch (Exception ex)
         {
             // The message names the official, so several failures in one run can be told apart in
             // the returned log.
             Log($"Could not update Official {officialCompetition.Official.NiceName}: {ex.Message}");
         }
       }


      private void Log(string message)
      {
          _log.AppendLine(message);
      }
    }
}
