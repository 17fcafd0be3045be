/*
 * Lays out one judge's marks for a competition as fixed pages and hands them to AbstractPrinter
 * for output. Couples are drawn in blocks of up to 12 columns; each block has a header row, one
 * row per dance and, for check marking, a sum row. Print tracks the vertical position in
 * centimetres, opening a new page when the next block or the signature would not fit. The judge's
 * signature strokes are drawn last. _competition and _currentPage are shared across methods, so
 * Print must set them before any drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using mobileControl.Model;

namespace mobileControl.Printing
{
    class JudgingSheet : AbstractPrinter
    {
        FixedPage _currentPage;
        Competition _competition;
        double _vertical;

        /// <summary>
        /// Called by CreatePage for every page, so each page repeats the footer line, the
        /// competition heading and the marks range.
        /// </summary>
        protected override void AddCommonContent(FixedPage page)
        {
            AddText(page, "(c) 2012 Example Software Ltd, Germany", 28, 2, 8);
            // Uses _competition, so it must be set before the first CreatePage.
            AddText(page, _competition.Title + " " + _competition.AgeGroup + " / " + _competition.Round, 1, 1, 12);
            // MarksFrom 6 and MarksTo 6 give "6 Marks"; 5 and 7 give "5 - 7 Marks".
            string marks = (_competition.MarksFrom == _competition.MarksTo) ? string.Format("{0} Marks", _competition.MarksFrom) : string.Format("{0} - {1} Marks", _competition.MarksFrom, _competition.MarksTo);
            AddText(page, marks, 1, 18, 12);
        }

        private void PrintJudgementBox(Judge judge, double vertical, int offset)
        {
            double _vertical = vertical;
            // Columns are capped at 12; with 30 couples, offset 24 gives 6 columns.
            int rows = (offset + 12 < _competition.Couples.Count)?12:_competition.Couples.Count - offset;

            // The header cell carries the judge name, and couple numbers follow in 1 cm columns
            // starting at 5 cm.
            AddBox(_currentPage, vertical, 1, 1, 4);
            AddText(_currentPage, judge.NiceName, vertical + 0.3, 1.3, 10);

            for (int i = 0; i < rows; i++)
            {
                AddBox(_currentPage, vertical, 4 + i + 1, 1, 1);
                AddText(_currentPage, _competition.Couples[i + offset].Number.ToString(), vertical + 0.5, 4.2 + (i + 1), 12);
            }

            _vertical = vertical + 1;

            foreach (Dance d in _competition.Dances)
            {   
                AddBox(_currentPage, _vertical, 1, 1, 4);
                AddText(_currentPage, d.Name, _vertical + 0.5, 1.3, 12);

                for (int i = 0; i < rows; i++)
                {
                    AddBox(_currentPage, _vertical, 4 + i + 1, 1, 1);
                    // Matching uses the judge's Sign and the dance Code; SingleOrDefault throws if
                    // two judgements match.
                    Judgement j = _competition.Couples[i + offset].Judgements.SingleOrDefault(p => p.Judge.Sign == judge.Sign && p.Dance.Code == d.Code);
                    // A missing judgement leaves the box empty.
                    if (j == null)
                    { }
                    else if (_competition.Type == 1) // Check Marking
                    {
                        // In check marking a value of 1 draws "X"; otherwise Others 1, 2 and 3
                        // draw ".", ".." and "L", and any other value draws nothing.
                        if (j.Value == 1)
                        {
                            AddText(_currentPage, "X", _vertical + 0.3, 4.3 + i + 1, 18);
                        }
                        else
                        {
                            string text = "";
                            switch (j.Others)
                            {
                                case 1: text = "."; break;
                                case 2: text = ".."; break;
                                case 3: text = "L"; break;
                            }
                            AddText(_currentPage, text, _vertical + 0.3, 4.3 + i + 1, 18);
                        }
                    }
                    else
                    {   // Summarized Marking
                        // Any other competition type prints the numeric value itself.
                        AddText(_currentPage, j.Value.ToString(), _vertical + 0.3, 4.3 + i + 1, 18);
                    }
                }


                _vertical += 1;
            }

            // Check marking adds one more row with each couple's total from this judge.
            if (_competition.Type == 1)
            {
                for (int i = 0; i < rows; i++)
                {
                    AddBox(_currentPage, _vertical, 4 + i + 1, 1, 1);
                    // SumMarking["all"]> Dictionary<string,int> of role/value for all judges/role
                    Dictionary<string, int> all = _competition.Couples[i + offset].SumMarking["all"];
                    // A couple with no entry for this judge in the "all" totals shows 0.
                    int val = (all.ContainsKey(judge.Sign))?all[judge.Sign]:0;
                    AddText(_currentPage, val.ToString(), _vertical + 0.3, 4.3 + i + 1, 18);
                }
                
            }

        }

        public void Print(Competition competition, Judge judge, bool print, string fileName)
        {
            double vertical = 3;
            _competition = competition;

            _currentPage = CreatePage();

            // Each pass draws one block and advances i by 12, so 30 couples make blocks at offsets
            // 0, 12 and 24.
            for (int i = 0; i < competition.Couples.Count; )
            {
                PrintJudgementBox(judge, vertical, i);
                
                i += 12;
                // A block takes dances + 3 cm. With 4 dances and a start at 3 cm, later blocks
                // begin at 10 and 17; the next start, 24, exceeds 28 - 4 - 3 = 21, so it moves to
                // a new page at 1.5 cm.
                vertical += (_competition.Dances.Count + 3);
                if (i < _competition.Couples.Count)
                {
                    if (vertical > 28 - _competition.Dances.Count - 3)
                    {
                        _currentPage = CreatePage();
                        vertical = 1.5;
                    }
                }
                else
                {
                    // After the last block, more than 26 cm leaves no room for the signature, so
                    // it goes to a new page.
                    if (vertical > 26)
                    {
                        _currentPage = CreatePage();
                        vertical = 1.5;
                    }
                }
            }            

            PrintSignatureBox(judge, vertical);

            // With print set, a null file name prints straight to the default printer with no
            // dialog. Without print, output happens only when a file name is given; otherwise the
            // document is only built.
            if (print)
            { 
                PrintDocument(fileName, false);
            }
            else
            {
                if (fileName != null)
                    PrintDocument(fileName, false);
            }
        }


        private void PrintSignatureBox(Judge judge, double vertical)
        {
            AddText(_currentPage, judge.NiceName, vertical + 1.7, 1.3, 8);

            foreach (Coordinate c in judge.Signature)
            {
                // Stroke coordinates are halved and drawn from 1.5 cm left at the current vertical
                // position.
                AddLine(_currentPage, c.X1 / 2, c.Y1 / 2, c.X2 / 2, c.Y2 / 2, 1.5 , vertical, 2);
            }
        }

        public void Print(Competition competition, Judge judge)
        {
            Print(competition, judge, true, null);
        }

        public void Print(Competition competition)
        {
            foreach (Judge j in competition.Judges)
            {
                // Each judge gets a fresh A4 document, so every judge's sheet is printed as its
                // own job.
                doc = new FixedDocument();
                doc.DocumentPaginator.PageSize = new System.Windows.Size(793.7007874015748, 1122.51968503937);

                Print(competition, j, true, null);
            }
        }
    }
}
