using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using General.Rules.Skating.ViewModels;

namespace General.Rules.Skating
{
    public static class CompetitionRules
    {
        #region Private classes

        /// <summary>
        /// This holds a group of couples still tied in one dance: the first rank they share, and
        /// the column in which the tie was found.
        /// </summary>
        private class TiedRanks
        {
            public IList<SkatingFinalDanceScoreViewModel> Finalists { get; set; }
            public int Rank { get; set; }
            public int CalculationIndex { get; set; }
        }

        /// <summary>
        /// This holds a group of couples still tied overall, with the first of the places they
        /// share.
        /// </summary>
        private class TiedSkating
        {
            public IList<SkatingFinalRoundRule9To11ViewModel> Finalists { get; set; }
            public int Rank { get; set; }
        }

        #endregion

        /// <summary>
        /// The sums and counts must be built before the places are worked out, because the rules
        /// read Calculations[..].Count.
        /// </summary>
        public static void CalculatePlacesForDance(SkatingFinalDanceViewModel skatingFinalDanceViewModel, int adjudicatorCount)
        {
            CreateSkatingSumsAndCounts(skatingFinalDanceViewModel);
            SkatingFinalDance(skatingFinalDanceViewModel.Participants, adjudicatorCount);
        }

        public static void CreateSkatingSumsAndCounts(SkatingFinalDanceViewModel skatingFinalDanceViewModel)
        {
            foreach (var participant in skatingFinalDanceViewModel.Participants)
            {

                // There is one column per possible place, and the number of places is the number
                // of couples. Column p counts and sums the judges' marks at p or better; for marks
                // 1, 2, 2, 4 and p = 2 the count is 3 and the sum is 5.
                for (int place = 1; place <= skatingFinalDanceViewModel.Participants.Count; place++)
                {
                    var count = participant.Ranks.Count(r => r.Mark <= place);
                    var sum = participant.Ranks.Where(r => r.Mark <= place).Sum(r => r.Mark);
                    // On the first calculation the columns are added; on later calculations the
                    // existing columns are updated in place, so the same objects stay bound.
                    if (participant.Calculations.Count < place)
                    {
                        participant.Calculations.Add(new SkatingCalculation{ Count = count, Sum = sum });
                    }
                    else
                    {
                        participant.Calculations[place - 1].Count = count;
                        participant.Calculations[place - 1].Sum = sum;
                    }
                }
            }
        }

        public static void SkatingFinalDance(ICollection<SkatingFinalDanceScoreViewModel> finalistsModel, int adjudicatorCount)
        {
            var calculationCount = finalistsModel.Count;

            foreach (var finalist in finalistsModel)
            {
                finalist.SkatingComments = new List<string>();
                finalist.ShowRanks = new List<bool>();
                // The comment and show flags are rebuilt at one entry per column, matching
                // Calculations. Rules 5 to 7 index into these by calculationIndex.
                for (int calculationIndex = 0; calculationIndex < calculationCount; calculationIndex++)
                {
                    finalist.SkatingComments.Add(string.Empty);
                    finalist.ShowRanks.Add(false);
                    // hack ahead!  Make sure tooltips dont show on first load
                    finalist.Calculations[calculationIndex].Visible = false;
                }
            }

            SkatingRule5(finalistsModel, adjudicatorCount);

            foreach (var finalist in finalistsModel)
            {
                // FindIndex returns -1 when no column was marked, so the loop below then shows
                // nothing.
                var calculationIndex = finalist.ShowRanks.FindIndex(s => s);

                // Show all kolommen tot aan kolom met ingevuld veld rang
                for (int kolomIndex = 0; kolomIndex < calculationIndex; kolomIndex++)
                {
                    finalist.ShowRanks[kolomIndex] = true;
                    finalist.Calculations[kolomIndex].Visible = true;
                }
            }

        }

        /// <summary>
        /// Rules 9, 10a, 10b and 11 run in order, and each later rule sees only the ties that are
        /// still open. Each rule's result list is stored on model.Skating before it is filled.
        /// </summary>
        public static void SkatingFinalRound(SkatingFinalViewModel model, int adjudicatorCount)
        {
            // Creeer rankings lijsten
            IList<SkatingFinalRoundRule9To11ViewModel> rule9Candidates = new List<SkatingFinalRoundRule9To11ViewModel>();
            model.Skating.Rule9 = rule9Candidates;
            // The overall candidates come from the first dance. The lookups with First below
            // assume every dance has the same start numbers, and they throw if a start number is
            // missing.
            foreach (var finalist in model.Dances.First().Participants)
            {
                rule9Candidates.Add(new SkatingFinalRoundRule9To11ViewModel { Name = finalist.Name, StartNumber = finalist.StartNumber });
            }

            // Stop ranks in finalrounds
            foreach (var skatingFinalDanceViewModel in model.Dances)
            {
                foreach (var participant in skatingFinalDanceViewModel.Participants)
                {
                    var finalist = rule9Candidates.First(r => r.StartNumber == participant.StartNumber);
                    finalist.Ranks.Add(participant.Rank);
                }
            }


            IList<TiedSkating> tiedForRule9 = SkatingRule9(rule9Candidates);

            if (tiedForRule9.Count == 0)
            {
                // Ready!  no more rules need to be evaluated
                return;
            }

            IList<SkatingFinalRoundRule9To11ViewModel> rule10Results = new List<SkatingFinalRoundRule9To11ViewModel>();
            model.Skating.Rule10 = rule10Results;
            
            // rule 10a and 10b

            var allTiedAfter10a = new List<TiedSkating>();

            foreach (var tie in tiedForRule9)
            {
                // Rule 10a replaces the tied entries with clones and adds those clones to
                // rule10Results. After this point tie.Finalists and rule9Candidates no longer
                // point to the same objects, which is why the ranks are copied back by
                // StartNumber.
                allTiedAfter10a.AddRange(SkatingRule10a(rule10Results, tie.Finalists, tie.Rank, model.FinalistsCount));
            }

            if (allTiedAfter10a.Count == 0)
            {
                foreach (var participant in rule10Results)
                {
                    rule9Candidates.First(r => r.StartNumber == participant.StartNumber).Rank = participant.Rank;
                }
                return;
            }

            var allTiedAfter10b = new List<TiedSkating>();

            foreach (var tie in allTiedAfter10a)
            {
                allTiedAfter10b.AddRange(SkatingRule10b(rule10Results, tie.Finalists, tie.Rank));
            }

            if (allTiedAfter10b.Count == 0)
            {
                foreach (var participant in rule10Results)
                {
                    rule9Candidates.First(r => r.StartNumber == participant.StartNumber).Rank = participant.Rank;
                }
                return;
            }

            IList<SkatingFinalRoundRule9To11ViewModel> rule11Results = new List<SkatingFinalRoundRule9To11ViewModel>();
            model.Skating.Rule11 = rule11Results;

            foreach (var tie in allTiedAfter10b)
            {
                SkatingRule11(rule11Results, tie.Finalists, tie.Rank, model.Dances, model.Adjudicators.Count, model.FinalistsCount);
                // A Rank of 0 on the first clone after rule 11 means rule 11 placed nobody in this
                // tie, so the whole group is given the tie's starting rank.
                if (tie.Finalists.First().Rank == 0)
                {
                    foreach (var finalistVM in tie.Finalists)
                    {
                        finalistVM.Rank = tie.Rank;
                    }
                }
            }

            // Rule 10 places first, then rule 11's places over the couples it decided.
            foreach (var participant in rule10Results.Concat(rule11Results))
            {
                rule9Candidates.First(r => r.StartNumber == participant.StartNumber).Rank = participant.Rank;
            }
        }

        #region Private methods

        #region Rule 5, adjudicator = 7, candidates = all

        /// <summary>
        /// For adjudicator = 7: Candidate finalists must appear on 4 adjudicators score sheets
        /// majority ceiling(7/2=3.5) = 4
        /// place 1, majority 4 follows next logic - various possibilities - only the list is different
        ///  i. If all candidates appear at the same or a higher place in the list, then each candidate is awarded a place,
        ///     in order, according to the fraction of majority at the place of appearance.
        /// ii.  Otherwise, if no candidate appears at the same or a higher place in the list, it shall be recorded that there is no place
        /// @see also: Rule 5
        /// </summary>
        /// <param name="rule5Candidates"></param>
        private static void SkatingRule5(ICollection<SkatingFinalDanceScoreViewModel> rule5Candidates, int adjudicatorCount)
        {
            IList<SkatingFinalDanceScoreViewModel> candidates;
            int count, rank;
            // The absolute majority is more than half the judges: 7 judges give 4 and 6 judges
            // give 4.
            var absoluteMajority = adjudicatorCount / 2 + 1;
            SkatingFinalDanceScoreViewModel onlyCandidate;
            ClearRanks(rule5Candidates);

            var calculationIndex = 0;

            // This loops until every couple has a non-zero Rank. Each pass looks at one more
            // column of "place or better" counts, and calculationIndex 0 means marks of 1.
            while (rule5Candidates.Count(f => f.Rank == 0.0M) != 0)
            {
                // A couple that already has a place is left out, so this counts only the unplaced
                // couples that reach a majority in this column.
                candidates = rule5Candidates.Where(f => f.Calculations[calculationIndex].Count >= absoluteMajority && f.Rank == 0.0M).ToList();

                // log rule number
                SkatingLogForAll(rule5Candidates.Where(f => f.Rank == 0.0M), "Rule 5 -> Evaluating ranks " + (calculationIndex + 1) + ".or better.");

                count = candidates.Count;
                // The next free rank is one past the number of couples already placed, e.g. 6
                // couples with 2 placed gives rank 3.
                rank = (rule5Candidates.Count - rule5Candidates.Count(f => f.Rank == 0.0M)) + 1;

                // Only one (finalist) meets condition, give that one a rank
                if (count == 1)
                {
                    onlyCandidate = candidates.First();
                    onlyCandidate.Rank = rank;
                    // log in own sheet
                    onlyCandidate.SkatingLog.Add("Rule 5 -> Assigned rank " + rank);
                    onlyCandidate.ShowRanks[calculationIndex] = true;
                    onlyCandidate.Calculations[calculationIndex].Visible = true;

                    // The log text is "No rank". Couples placed in earlier passes are also passed
                    // to SkatingLogForAll, so they get this line too.
                    SkatingLogForAll(rule5Candidates.Except(candidates), "Rule 5 -> No rank");
                }
                else if (count == 0)
                {
                    var participanten = rule5Candidates.Where(p => p.Rank == 0.0M).ToList();
                    // No couple reaches a majority in this column, so rule 8 tries the next
                    // columns until at least one couple does.
                    SkatingRule8(participanten, rank, calculationIndex, adjudicatorCount);
                }
                else if (count > 1)
                {

                    // Rule 6 called
                    SkatingRule6(candidates, rank, calculationIndex, adjudicatorCount);
                }
                // Increment for next calculation (Rule 5 and Rule 6 were called add scores, W=x,V=y columns)
                calculationIndex++;
            }


        }


        #endregion

        #region Rule 6
        private static void SkatingRule6(IList<SkatingFinalDanceScoreViewModel> candidates, int rank, int calculationIndex, int adjudicatorCount)
        {
            SkatingLogForAll(candidates, "Rule 5 -> Tied on rank " + rank);
            var tiedAfterRule6 = SkatingRule6Internal(candidates, rank, calculationIndex);

            foreach (var tie in tiedAfterRule6)
            {
                SkatingRule7a(tie.Finalists, tie.Rank, tie.CalculationIndex, adjudicatorCount);
            }

        }

        private static IList<TiedRanks> SkatingRule6Internal(IList<SkatingFinalDanceScoreViewModel> rule6Candidates, int rank, int calculationIndex)
        {

            // Only the couples in this tie are cleared, so their ranks are worked out again from
            // this column.
            ClearRanks(rule6Candidates);
            var rule6Ties = new List<TiedRanks>();

            // De aantallen dan per aantal in een lijst plaatsen (als er 3 op 3-0 staan bv.  +  2 op 4-1) = [3 , 2]
            // dan kleinste aantal rankings eerst toekennen, in dit geval dus de 3 rankings gelijk aan eerdere rank uit de vorige Rule
            // Bij Rule 5 zal deze start bij 1 natuurlijk.
            var allMajorities = rule6Candidates.Select(c => c.Calculations[calculationIndex].Count).Distinct().OrderByDescending(s => s).ToList();
            foreach (var majority in allMajorities)
            {
                // elementen met een rankings aantal gelijk aan majority (3)
                // En rangschikken van / in lijsten met sum W: 
                var sameMajority = rule6Candidates.Where(f => f.Calculations[calculationIndex].Count == majority).ToList();


                // Check single first
                if (sameMajority.Count == 1)
                {
                    // 1 Finalist, increment with next rank in row (for next count meeting requirements)
                    var onlyCandidate = sameMajority.First();
                    onlyCandidate.Rank = rank;
                    onlyCandidate.SkatingLog.Add("Rule 6 -> Assigned rank " + rank);
                    onlyCandidate.ShowRanks[calculationIndex] = true;
                    onlyCandidate.Calculations[calculationIndex].Visible = true;
                    SkatingLogForAll(rule6Candidates.Except(sameMajority), "Rule 6 -> Lost tie for rank " + rank);

                    // The placed couple is removed from the caller's list, so candidates shrinks
                    // while ranks are handed out. Rule 7b relies on this, because it calls this
                    // method again on the same list for the next column.
                    rule6Candidates.Remove(onlyCandidate);   // remove onlycandidate from rule6Candidates, otherwise all ranks would be given increased majority candidates theirs wont count next round/
                    rank++;
                }
                else if (sameMajority.Count > 1)
                {
                    // More than 1, these have met the rank criteria, store them and give them rank when (recursively) apply rule 7a + 7b
                    // More than 1, add them for rule7 so calculating find errors in logic earlier (and not overwrite rankings)
                    // @see rule7a tiedRanks.ForEach as it is fixed
                    // Oplossing: Include lower ranks calculation if any 'equal distributed'
                    rule6Ties.Add(new TiedRanks { Finalists = sameMajority, Rank = rank, CalculationIndex = calculationIndex });

                    // same amount of ranks for 2 or more participants found
                    // giving 1 rank and incresing it per finalist
                    rank += sameMajority.Count;
                }
            }

            return rule6Ties;

        }
        #endregion

        #region Rule7a

        private static void SkatingRule7a(IList<SkatingFinalDanceScoreViewModel> candidates, int rank, int calculationIndex, int adjudicatorCount)
        {
            SkatingLogForAll(candidates, "Rule 6 -> Tied on rank " + rank);
            var tiedAfterRule7a = SkatingRule7aInternal(candidates, rank, calculationIndex);

            foreach (var tie in tiedAfterRule7a)
            {
                SkatingRule7b(tie.Finalists, tie.Rank, tie.CalculationIndex, adjudicatorCount);
            }

        }

        private static IList<TiedRanks> SkatingRule7aInternal(IList<SkatingFinalDanceScoreViewModel> candidates, int rank, int calculationIndex)
        {

            var rule7aTies = new List<TiedRanks>();

            // The sum covers judge marks at calculationIndex + 1 or better, and lower sums rank
            // first. It is computed from Ranks instead of being read from
            // Calculations[calculationIndex].Sum.
            var allSums = candidates.Select(c => c.Ranks.Where(r => r.Mark <= calculationIndex + 1).Sum(r => r.Mark)).Distinct().OrderBy(c => c).ToList();
            foreach (var sum in allSums)
            {
                var sameSum = candidates.Where(c => c.Ranks.Where(r => r.Mark <= calculationIndex + 1).Sum(r => r.Mark) == sum).ToList();

                // Check single first
                if (sameSum.Count == 1)
                {
                    // 1 Finalist, increment with next rank in row (for next count meeting requirements)
                    var onlyCandidate = sameSum.First();
                    onlyCandidate.Rank = rank;
                    onlyCandidate.SkatingLog.Add("Rule 7a -> Rank " + rank);
                    onlyCandidate.SkatingComments[calculationIndex] = "(" + sum + ")";
                    onlyCandidate.ShowRanks[calculationIndex] = true;
                    onlyCandidate.Calculations[calculationIndex].Visible = true;
                    rank++;
                }
                else if (sameSum.Count > 1)
                {
                    // More than 1, these have met the rank criteria, store them and give them rank when (recursively) apply rule 7b
                    // More than 1, add them for rule7 so calculating find errors in logic earlier (and not overwrite rankings)
                    sameSum.ForEach(c => c.SkatingComments[calculationIndex] = "(" + sum + ")");

                    // Oplossing: Include lower ranks calculation if any 'equal distributed'
                    rule7aTies.Add(new TiedRanks { Finalists = sameSum, Rank = rank, CalculationIndex = calculationIndex });

                    // same amount of ranks for 2 or more participants found
                    // giving 1 rank and incresing it per finalist
                    rank += sameSum.Count;
                }
            }

            return rule7aTies;

        }



        #endregion

        #region Rule7b

        //7b if both the number of participants under consideration and the number of places attached to the dance are
        //greater than 3, then for every rank under consideration:
        //a. if the participants do not obtain the same number of marks (# W+1 by each candidate)
        //the process is restarted at the next rank.
        //b. if the participants continue to appear at the same rank because they have the same number of marks (# W+1),
        //then the process described in Rule 7 is applied to the lower ranks (increase (index c from 0 to 1 to 2 to ..)
        //until the substitution value of some or all of the participants changes.
        //c. if the number of candidates continues to remain tied after Rule 7b
        // then the places they are tied for are recorded and the average place is calculated, as required (odd/even)
        private static void SkatingRule7b(IList<SkatingFinalDanceScoreViewModel> candidates, int rank, int calculationIndex,
            int adjudicatorCount)
        {
            foreach (var candidate in candidates)
            {
                candidate.SkatingLog.Add("Rule 7a -> Tied on rank " + rank);
            }

            var calculationCount = candidates.First().Calculations.Count;  // one index for every ranking logged

            // a. if number of finalist do not meet the majority + 1 for the next ranks
            // This check has already be done in rule 5/6 but only for ranks 1..X
            // X+1.. are not calculated until needed because a tie in rule 7b occurs  
            // IF numbers of finalist do not meet the majority +1 condition THEN THE PROCESS IS RESTARTED AT THE NEXT RANK

            // b. if finalist all have the same sum for rank 'calculationIndex + 1' then evaluate those finalist for next rank
            // continue until a sum for a rank is found that results in different ranks for the finalists
            IList<TiedRanks> tiedAfterRule7b = null;
            // Rule 7b resumes one column past the one that tied, so a tie at places 1 or better is
            // next split on places 2 or better.
            calculationIndex++;     // next index of ranking to start evaluation of
            while (calculationIndex < calculationCount)
            {
                // Go to next rank 
                tiedAfterRule7b = SkatingRule6Internal(candidates, rank, calculationIndex);

                // would occur when more rankings possible
                if (tiedAfterRule7b.Count == 0)
                {
                    // terminate loop
                    break;
                }
                else
                {
                    // There are ties to resolve
                    // select tie with lowest rank, which one should not be important,
                    // as long as the lowest rank is selected first for evaluation
                    var tie = tiedAfterRule7b.OrderBy(t => t.Rank).First();
                    candidates = tie.Finalists;
                    rank = tie.Rank;

                    // does this tie lead to a sum evaluation or next tie in majority?

                    tiedAfterRule7b = SkatingRule7aInternal(candidates, tie.Rank, calculationIndex);
                    // when indeed a sum was calculated break out of loop
                    if (tiedAfterRule7b.Count == 0)
                    {
                        break;
                    }
                    // if tied again, move to next ranking in line to evaluate
                    ++calculationIndex;
                    SkatingLogForAll(candidates, "Rule 7b -> Evaluating ranks " + calculationIndex + ". or better.");
                }
            }

            // give same/average rank to all finalist in remaining list

            // this leads to a resolution by sum or by an average rank to assign
            if (tiedAfterRule7b == null || tiedAfterRule7b.Count != 0)
            {
                // The average of the tied places: three couples tied from rank 4 hold places 4, 5
                // and 6, so 4 + (3 - 1) / 2 = 5. Two couples tied from rank 4 give 4.5, which
                // "0.#" logs as 4.5.
                var averageRank = rank + (decimal)(candidates.Count - 1) / 2;

                foreach (var candidate in candidates)
                {
                    candidate.SkatingLog.Add("Rule 7c -> Tied on rank " + rank);
                    candidate.SkatingLog.Add("Rule 7d -> Assigned rank " + averageRank.ToString("0.#"));
                    // The loop has already stepped past the last column it evaluated, so the
                    // column that was shown for the averaged tie is the one before
                    // calculationIndex.
                    candidate.ShowRanks[calculationIndex - 1] = true;   // calculation index was already incremented so -1
                    candidate.Calculations[calculationIndex - 1].Visible = true;
                    candidate.Rank = averageRank;
                }
            }
            
        }

        #endregion

        #region rule8

        //An alternative version of Rule 5 commencing at the next rank, should it prove necessary.

        /// <summary>
        /// For adjudicator = 7: Candidate finalists must appear on 4 adjudicators score sheets
        /// majority ceiling(7/2=3.5) = 4
        /// place 1, majority 4 follows next logic - various possibilities - only the list is different
        ///  i. If all candidates appear at the same or a higher place in the list, then each candidate is awarded a place,
        ///     in order, according to the fraction of majority at the place of appearance.
        /// ii.  Otherwise, if no candidate appears at the same or a higher place in the list, it shall be recorded that there is no place
        /// @see also: Rule 5
        /// </summary>
        /// <param name="rule8Candidates"></param>
        private static void SkatingRule8(IList<SkatingFinalDanceScoreViewModel> rule8Candidates, int rank, int calculationIndex, int adjudicatorCount)
        {
            int count;
            var absoluteMajority = adjudicatorCount / 2 + 1;

            // Rule 8 starts one column after the column in which rule 5 found no majority.
            calculationIndex++;
            // This loop has no bound on calculationIndex. It stops only when some couple reaches
            // the majority, and the last column counts every mark, so if no couple does by then
            // the index goes past the end of Calculations.
            while (true)
            {
                var candidates = rule8Candidates.Where(f => f.Calculations[calculationIndex].Count >= absoluteMajority && f.Rank == 0.0M).ToList();

                // log rule number
                SkatingLogForAll(rule8Candidates.Where(f => f.Rank == 0.0M), "Rule 8 -> Evaluating ranks " + (calculationIndex + 1) + " or better.");

                count = candidates.Count;

                // Only one (finalist) meets condition, give that one a rank
                if (count == 1)
                {
                    var onlyCandidate = candidates.First();
                    onlyCandidate.Rank = rank;
                    // log in own sheet
                    onlyCandidate.SkatingLog.Add("Rule 5 -> Assigned rank " + rank);
                    onlyCandidate.ShowRanks[calculationIndex] = true;
                    onlyCandidate.Calculations[calculationIndex].Visible = true;

                    SkatingLogForAll(rule8Candidates.Except(candidates), "Rule 5 -> No rank");
                    return;
                }
                if (count > 1)
                {
                    SkatingLogForAll(rule8Candidates.Except(candidates), "Rule 5 -> No rank");
                    SkatingRule6(candidates, rank, calculationIndex, adjudicatorCount);
                    return;
                }
                // increment next regel to see
                calculationIndex++;
            }

        }
        #endregion

        #region Rule9
        /// <summary>
        /// 9. After each finalist’s ranking in the number of dances beginning with the first, he/she/they are awarded a rank
        /// corresponding to the Sum of the places in the dance, 1st to have the lowest Sum and n finalist the highest and so on
        /// </summary>
        /// <param name="rule9Candidates"></param>
        private static List<TiedSkating> SkatingRule9(IList<SkatingFinalRoundRule9To11ViewModel> rule9Candidates)
        {

            var tiedAfterRule9 = new List<TiedSkating>();

            foreach (var competitor in rule9Candidates)
            {
                competitor.Sum = competitor.Ranks.Sum();
            }

            // unieke sums in oplopende rangschikking
            var allSums = rule9Candidates.Select(f => f.Sum).Distinct().OrderBy(f => f).ToList();

            var place = 1;
            // Sums are handled from lowest to highest, and a tie still takes up one place per
            // couple. For example, sums 5, 7, 7 and 9 give places 1, 2 and 2 tied, then 4.
            foreach (var totalSum in allSums)
            {
                var sameSumCandidates = rule9Candidates.Where(f => f.Sum == totalSum).ToList();
                if (sameSumCandidates.Count == 1)
                {
                    // Only one candidate matches, rank is easy
                    var result = sameSumCandidates[0];
                    result.IsResolved = true;
                    result.Rank = place;
                    result.SkatingLog.Add("Rule 9 -> Assigned rank " + place);
            
                    place++;  // each candidate is one place further for next candidate

                }
                else
                {
                    // extract / remove and handle them later/outside this loop
                    var tiedSkating = new TiedSkating
                    {
                        Finalists = sameSumCandidates,
                        Rank = place
                    };

                    SkatingLogForAll(sameSumCandidates, "Rule 9 -> Tied on rank " + place);

                    tiedAfterRule9.Add(tiedSkating);

                    place += tiedSkating.Finalists.Count;

                }

            }

            return tiedAfterRule9;
        }
        #endregion

        #region Rule10

        /// <summary>
        /// 10a. In the event that there is a tie, the finalist with the highest number of marks beginning with 1, followed by 2 and so on is declared the winner
        /// @see Rule9
        /// </summary>
        /// <param name="rule10aCandidates"></param>
        private static IList<TiedSkating> SkatingRule10a(IList<SkatingFinalRoundRule9To11ViewModel> rule10Results, IList<SkatingFinalRoundRule9To11ViewModel> rule10aCandidates, int rank, int totalFinalists)
        {
            var tiedAfterRule10a = new List<TiedSkating>();

            for (int i = 0; i < rule10aCandidates.Count; i++)
            {
                // always set to number of finalists
                rule10aCandidates[i] = rule10aCandidates[i].CloneForRule10_11(totalFinalists);
                rule10Results.Add(rule10aCandidates[i]);
            }

            // unieke sums die het vaakst aanwezig zijn in nummer volgorde
            var rankLimit = rank;

            // Rule 10a counts the dances in which each couple was placed at the contested rank or
            // better. rankLimit stays fixed at the tie's starting rank and does not grow with rank
            // inside the loop.
            var allRankCounts = rule10aCandidates.Select(c => c.Ranks.Count(w => w <= rankLimit)).Distinct().OrderByDescending(c => c).ToList();

            foreach (var rankCount in allRankCounts)
            {
                // kandidaten met zelfde aantal in reeks 
                var candidates = rule10aCandidates.Where(c => c.Ranks.Count(w => w <= rankLimit) == rankCount).ToList();

                foreach (var candidate in candidates)
                {
                    // calculate and store count
                    candidate.Calculations[rankLimit - 1] = candidate.Ranks.Count(r => r <= rankLimit);
                    candidate.Sums[rankLimit - 1] = candidate.Ranks.Where(r => r <= rankLimit).Sum();
                }

                var singleCandidate = candidates.Count == 1;

                if (singleCandidate)
                {
                    var result = candidates.First();
                    result.IsResolved = true;
                    result.Rank = rank;
                    result.SkatingLog.Add("Rule 10a -> Assigned rank " + rank);

                }
                else
                {
                    // Extract tied finalists, store for processing by rule 10b
                    var tie = new TiedSkating
                    {
                        Finalists = candidates,
                        Rank = rank
                    };
                    SkatingLogForAll(candidates, "Rule 10a -> Tied on rank " + rank);
                    tiedAfterRule10a.Add(tie);
                }

                rank += candidates.Count;
            }

            // return and handle them outside this loop
            return tiedAfterRule10a;
        }


        /// <summary>
        /// 10b if the second round is also tied to the rank in question the finalist with the highest sum of right 
        /// marks by dance i.e ‘1’+2’+ to ‘m’ .. as indicated by the scrutineers, is/are declared the winner(s)
        /// Rule gets only ranks W+V +....+ U
        /// </summary>
        /// <param name="rule10bCandidates"></param>
        private static IEnumerable<TiedSkating> SkatingRule10b(IList<SkatingFinalRoundRule9To11ViewModel> rule10Results, IList<SkatingFinalRoundRule9To11ViewModel> rule10bCandidates, int rank)
        {

            var tiedAfterRule10b = new List<TiedSkating>();

            var rankLimit = rank;

            // get the sums for finalists
            var allRankSums = rule10bCandidates.Select(f => f.Ranks.Where(r => r <= rankLimit).Sum()).Distinct().OrderBy(f => f).ToList();
            foreach (var rankSum in allRankSums)
            {
                var candidates = rule10bCandidates.Where(f => f.Ranks.Where(r => r <= rankLimit).Sum() == rankSum).ToList();

                foreach (var candidate in candidates)
                {
                    // The sum of the dance placings at the contested rank or better goes in
                    // brackets beside the count, as rule 7a does.
                    candidate.SkatingComments[rankLimit - 1] = "(" + rankSum + ")";
                }


                if (candidates.Count == 1)
                {
                    var result = candidates.First();
                    result.IsResolved = true;
                    result.Rank = rank;
                    result.SkatingLog.Add("Rule 10b -> Assigned rank " + rank);
                }
                else
                {
                    var tiedSkating = new TiedSkating
                    {
                        Finalists = candidates,
                        Rank = rank
                    };
                    SkatingLogForAll(candidates, "Rule 10b -> Tied on rank " + rank);
                    tiedAfterRule10b.Add(tiedSkating);
                }

                rank += candidates.Count;
            }

            return tiedAfterRule10b;
        }

        #endregion

        #region Rule11

        /// <summary>
        /// 11. Should the situation continue to remain tied, then that/those participant(s) become the winner(s) and should be placed exactly
        /// as per rule number 5
        /// Deze/die deelnemer(s) wordt (worden) de winnaar(s) en moet (moeten) op exact dezelfde wijze worden geplaatst als bij regel nr. 5
        /// </summary>
        private static void SkatingRule11(IList<SkatingFinalRoundRule9To11ViewModel> rule11Results, IList<SkatingFinalRoundRule9To11ViewModel> rule11Candidates, int rank, ICollection<SkatingFinalDanceViewModel> allFinalDances, int totalAdjudicators, int totalFinalists)
        {
            // this time the count takes place over the marks of all dances, the majority is taken over all those marks

            var rankLimit = rank;
            // The majority is more than half of every mark from all dances, e.g. 4 dances and 5
            // judges give 20 / 2 + 1 = 11.
            var majority = allFinalDances.Count * totalAdjudicators / 2 + 1;

            for (int i = 0; i < rule11Candidates.Count; i++)
            { 
                rule11Candidates[i] = rule11Candidates[i].CloneForRule10_11(totalFinalists);
                rule11Results.Add(rule11Candidates[i]);
                // Each clone's Ranks is refilled with the raw judge marks of all dances, in place
                // of the per-dance placings used by rules 9 and 10.
                rule11Candidates[i].Ranks.Clear();
                foreach (var allFinalDance in allFinalDances)
                {
                    var allMarkings = allFinalDance.Participants.Where(p => p.StartNumber == rule11Candidates[i].StartNumber).Select(p => p.Ranks);
                    foreach (var markings in allMarkings)
                    {
                        rule11Candidates[i].Ranks.AddRange(markings.Select(m => (decimal)m.Mark));
                    }
                }

            }

            while (true)
            {
                // Each pass widens rankLimit by one place until at least one couple has a majority
                // of marks at or better than it.
                var allRankCounts = rule11Candidates.Select(c => c.Ranks.Count(w => w <= rankLimit)).Distinct().ToList();

                if (!allRankCounts.Any(c => c >= majority))
                {
                    foreach (var participant in rule11Candidates)
                    {
                        // calculate and store count
                        participant.Calculations[rankLimit - 1] = participant.Ranks.Count(r => r <= rankLimit);
                    }

                    rankLimit++;
                    SkatingLogForAll(rule11Candidates, "Rule 11, No majority of " + majority + " or better.");
                    SkatingLogForAll(rule11Candidates, "Rule 8, Evaluating ranks " + rankLimit + ". or better.");
                }
                else
                {

                    var allCounts = allRankCounts.OrderByDescending(c => c).ToList();

                    foreach (var rankCount in allCounts)
                    {

                        var candidates = rule11Candidates.Where(c => c.Ranks.Count(r => r <= rankLimit) == rankCount).ToList();

                        foreach (var participant in candidates)
                        {
                            // calculate and store count
                            participant.Calculations[rankLimit - 1] = participant.Ranks.Count(r => r <= rankLimit);
                        }

                        if (candidates.Count == 1)
                        {
                            var result = candidates.First();
                            result.Rank = rank;
                            result.IsResolved = true;
                            result.SkatingLog.Add("Rule 11 -> Assigned rank " + rank);

                        }
                        // A group that rule 11 cannot split shares its rank.
                        if (candidates.Count > 1)
                        {
                            foreach (var participant in candidates)
                            {
                                participant.Rank = rank;
                            }
                            SkatingLogForAll(candidates, "Rule 11 -> Tied on rank " + rank);
                        }
                        // rank moves on by one per couple, so a tied group takes up its places.
                        rank += candidates.Count;
                    }

                    break;
                }

            }

        }


        #endregion

        private static void ClearRanks(ICollection<SkatingFinalDanceScoreViewModel> participants)
        {
            foreach (var participant in participants)
            {
                participant.Rank = 0;
            }
        }

        private static void SkatingLogForAll(IEnumerable<SkatingFinalDanceScoreViewModel> candidates, string message)
        {
            foreach (var candidate in candidates)
            {
                candidate.SkatingLog.Add(message);
            }
        }

        private static void SkatingLogForAll(IList<SkatingFinalRoundRule9To11ViewModel> candidates, string message)
        {
            foreach (var candidate in candidates)
            {
                candidate.SkatingLog.Add(message);
            }
        }


        #endregion
    }
}
