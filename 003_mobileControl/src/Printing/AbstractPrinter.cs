/*
 * Base class for building a fixed-layout document page by page and sending it to a printer or an
 * XPS file. A subclass calls CreatePage for each page; each new page is added to the shared
 * FixedDocument and immediately receives the subclass's AddCommonContent. The drawing helpers take
 * positions and sizes in centimetres and convert them with 96/2.54 into device-independent units.
 * PrintDocument first runs FinalizeDocument, which adds page numbers when enabled, then writes the
 * document out.
 */
using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;

namespace mobileControl.Printing
{
    public abstract class AbstractPrinter
    {
        /// <summary>
        /// Protected so a subclass can replace it with a fresh document between print jobs.
        /// </summary>
        protected FixedDocument doc;
        bool _pageNumbers = false;

        public FixedDocument Document { get { return doc; } }

        protected abstract void AddCommonContent(FixedPage page);
        public AbstractPrinter()
        {            
            doc = new FixedDocument();
            // Both numbers are 21 cm by 29.7 cm converted with the same 96/2.54 factor the helpers
            // use.
            doc.DocumentPaginator.PageSize = new Size(793.7007874015748, 1122.51968503937);
        }

        public bool PageNumbers
        {
            get
            {
                return _pageNumbers;
            }
            set
            {
                _pageNumbers = value;
            }

        }
        public FixedPage CreatePage()
        {
            PageContent content = new PageContent();
            FixedPage page = new FixedPage();
            ((IAddChild)content).AddChild(page);
            doc.Pages.Add(content);
            page.Background = Brushes.White;
            // Runs on every page as soon as it is created, so any state the subclass reads there
            // must be set before the first CreatePage.
            AddCommonContent(page);
            return page;
        }



        protected void AddText(FixedPage Page, string Text, double Top, double Left, int FontSize, double Width, HorizontalAlignment alignment)
        {
            AddText(Page, Text, Top, Left, FontSize,Width,3, alignment, FontWeights.Normal, 0);
        }


        /// <summary>Add text on a FixedPage</summary>
        /// <param name="Page">FixedPage</param>
        /// <param name="Text">Text</param>
        /// <param name="Top">Vertical position in cm</param>
        /// <param name="Left">Horizontal position in cm</param>
        /// <param name="FontSize">Font size</param>
        /// <param name="Width">Width in cm</param>
        /// <param name="Height">Height in cm</param>
        /// <param name="alignment">How to align the text (left, center, right)</param>
        /// <param name="Weight">FontWeight</param>
        /// <param name="Border">Border thickness</param>
        protected void AddText(FixedPage Page, string Text, double Top, double Left, int FontSize, double Width, double Height, HorizontalAlignment alignment, FontWeight Weight, int Border)
        {
            TextBlock tb = new TextBlock();
            tb.Text = Text;
            tb.FontSize = FontSize;
            tb.FontFamily = new FontFamily("Arial");
            tb.HorizontalAlignment = alignment;
            // Center and Right map to their text alignment; every other value, Stretch included,
            // falls back to Left.
            tb.TextAlignment = alignment == HorizontalAlignment.Center ? TextAlignment.Center : alignment == HorizontalAlignment.Right ? TextAlignment.Right : TextAlignment.Left;
            tb.FontWeight = Weight;
            // One centimetre becomes 96/2.54, about 37.8 units, so a 4 cm width is about 151
            // units.
            tb.Width = Width * 96 / 2.54;
            tb.Height = Height * 96 / 2.54;

            // Padding keeps bordered text off the frame; without a border the text starts at the
            // exact position.
            if (Border > 0)
            {
                tb.Padding = new Thickness(4,2,2,2);
            }

            // The text is always wrapped in a Border; with thickness 0 the frame is invisible and
            // only positions the text.
            Border bo = new Border();
            bo.BorderThickness = new Thickness(Border);
            bo.BorderBrush = Brushes.Black;
            bo.Child = tb;

            FixedPage.SetLeft(bo, 96 * Left / 2.54);
            FixedPage.SetTop(bo, 96 * Top / 2.54);

            Page.Children.Add(bo);
        }
               
        protected void AddBox(FixedPage Page, double Top, double Left, double Height, double Width)
        {
            Border b = new Border();
            b.BorderThickness = new Thickness(1);
            b.BorderBrush = Brushes.Black;
            b.Width = Width * 96 / 2.54;
            b.Height = Height * 96 / 2.54;

            FixedPage.SetLeft(b, 96 * Left / 2.54);
            FixedPage.SetTop(b, 96 * Top / 2.54);

            Page.Children.Add(b);
        }

        protected void AddHorizontalLine(FixedPage Page, double Top, double Left, double Width)
        {
            Border l = new Border();
            l.BorderThickness = new Thickness(1);
            l.BorderBrush = Brushes.Black;
            l.Width = Width * 96 / 2.54;
            // A 1-unit-high Border with 1-unit edges draws as a thin horizontal rule.
            l.Height =  1;

            FixedPage.SetLeft(l, 96 * Left / 2.54);
            FixedPage.SetTop(l, 96 * Top / 2.54);

            Page.Children.Add(l);
        }

        protected void AddVerticalLine(FixedPage Page, double Top, double Left, double Height)
        {
            Border l = new Border();
            l.BorderThickness = new Thickness(1);
            l.BorderBrush = Brushes.Black;
            l.Height = Height * 96 / 2.54;
            l.Width = 1;

            FixedPage.SetLeft(l, 96 * Left / 2.54);
            FixedPage.SetTop(l, 96 * Top / 2.54);

            Page.Children.Add(l);
        }

        /// <summary>
        /// The end points are in raw device-independent units relative to the element; only Left
        /// and Top are in centimetres.
        /// </summary>
        protected void AddLine(FixedPage Page, double X1, double Y1, double X2, double Y2, double Left, double Top, double Thickness)
        {
            System.Windows.Shapes.Line l = new System.Windows.Shapes.Line();
            l.X1 = X1;
            l.X2 = X2;
            l.Y1 = Y1;
            l.Y2 = Y2;
            l.Stroke = Brushes.Black;
            l.StrokeThickness = Thickness;

            FixedPage.SetLeft(l, 96 * Left / 2.54);
            FixedPage.SetTop(l, 96 * Top / 2.54);

            Page.Children.Add(l);
        }

        protected void AddText(FixedPage Page, string Text, double Top, double Left, int FontSize)
        {
            // Short form with a 30 cm wide, 3 cm high box and normal weight.
            AddText(Page, Text, Top, Left, FontSize, 30, HorizontalAlignment.Left);
        }

        protected void FinalizeDocument()
        {
            int i = 1;
            if (PageNumbers)
            {
                foreach (PageContent p in doc.Pages)
                {
                    // The footer sits 27 cm down and 10 cm in, using the total page count at the
                    // moment of the call.
                    AddText(p.Child, "Seite " + i + " von " + doc.Pages.Count, 27, 10, 12, 100, HorizontalAlignment.Center);
                    i++;
                }
            }            
        }


        protected void PrintDocument(string toFile, bool showPrintDlg)
        {
            // Finalizing first means the page numbers count every page created so far.
            FinalizeDocument();

            if (toFile != null)
            {
                // An existing file at that path is removed first, so the package is written from
                // scratch.
                System.IO.File.Delete(toFile);
                XpsDocument writedoc = new System.Windows.Xps.Packaging.XpsDocument(toFile, FileAccess.ReadWrite);
                XpsDocumentWriter wr = XpsDocument.CreateXpsDocumentWriter(writedoc);
                wr.Write(doc);

                // Closing the package completes the file; until then it is not finished on disk.
                writedoc.Close();
            }
            else
            {
                PrintDialog dlg = new PrintDialog();
                // Without the dialog the document goes to the PrintDialog's default queue; a
                // cancelled dialog returns without printing.
                if (showPrintDlg)
                    if (dlg.ShowDialog() == false) return;

                dlg.PrintDocument(doc.DocumentPaginator, "TPS Judging Sheet");
            }
        }
    }
}
