using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace EldeTec
{
    /// <summary>
    /// Prints the text of a RichTextBox in its font over as many pages as it needs, inside the
    /// margins, with Header above and Footer below. Header and Footer hold tab-separated left,
    /// centre and right parts in which [page] and [pages] stand for the page number and the page
    /// count. A form feed (PageBreak) in the text starts a new page.
    /// </summary>
    public class RichTextBoxDocument : PrintDocument
    {
        public const string PageBreak = "\f";
        static readonly StringFormat OneLine = new StringFormat(StringFormatFlags.LineLimit);    //Whole lines only

        readonly RichTextBox _box;
        List<string[]> _pages;  //Lines of each page, laid out on the first page when the margins are known
        int _page;

        public string Header { get; set; }
        public string Footer { get; set; }
        public Font HeaderFont { get; set; }
        public Font FooterFont { get; set; }

        public RichTextBoxDocument(RichTextBox box)
        {
            _box = box;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            _pages = null;
            _page = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Graphics g = e.Graphics;
            Rectangle area = e.MarginBounds;

            SetPrintUnits(g, PrintController);

            //A copy, as the box may hold a font that its owner has disposed
            using (Font font = new Font(_box.Font, _box.Font.Style))
            {
                //Laid out once in hundredths of an inch on a surface of its own, so printer and preview agree
                if (_pages == null)
                    using (Bitmap bitmap = new Bitmap(1, 1))
                    {
                        bitmap.SetResolution(100, 100);
                        using (Graphics measure = Graphics.FromImage(bitmap))
                            _pages = Paginate(measure, font, area);
                    }

                string[] lines = _pages[_page++];
                for (int i = 0; i < lines.Length; i++)
                    g.DrawString(lines[i], font, Brushes.Black, area.Left, area.Top + i * font.GetHeight(100));
                DrawParts(g, Header, HeaderFont ?? font, area, area.Top - (HeaderFont ?? font).GetHeight(100));
                DrawParts(g, Footer, FooterFont ?? font, area, area.Bottom);
            }
            e.HasMorePages = _page < _pages.Count;
        }

        /// <summary>
        /// Mono's printer (not its preview) places text in points whatever the page unit, and keeps
        /// one Graphics for all pages: each page gets afresh points scaled to hundredths of an inch,
        /// the unit it has on Windows.
        /// </summary>
        internal static void SetPrintUnits(Graphics g, PrintController controller)
        {
            if (Type.GetType("Mono.Runtime") == null || controller.IsPreview) return;
            g.PageUnit = GraphicsUnit.Point;
            g.ResetTransform();
            g.ScaleTransform(0.72f, 0.72f);
        }

        /// <summary>
        /// Splits the text at each page break into lines wrapped to the width of the area, and
        /// those into pages of as many lines as the area holds.
        /// </summary>
        List<string[]> Paginate(Graphics g, Font font, Rectangle area)
        {
            List<string[]> pages = new List<string[]>();
            float lineHeight = font.GetHeight(100);
            int linesOnPage = Math.Max(1, (int)(area.Height / lineHeight));
            foreach (string part in _box.Text.Replace("\r", "").Split(PageBreak[0]))
            {
                List<string> lines = new List<string>();
                foreach (string paragraph in part.Split('\n'))
                {
                    string rest = paragraph;
                    do
                    {
                        int chars, count;
                        g.MeasureString(rest, font, new SizeF(area.Width, lineHeight * 1.5f), OneLine, out chars, out count);
                        chars = Math.Min(Math.Max(chars, 1), rest.Length);
                        lines.Add(rest.Substring(0, chars));
                        rest = rest.Substring(chars);
                    } while (rest.Length > 0);
                }
                for (int i = 0; i < lines.Count; i += linesOnPage)
                    pages.Add(lines.GetRange(i, Math.Min(linesOnPage, lines.Count - i)).ToArray());
            }
            return pages;
        }

        void DrawParts(Graphics g, string text, Font font, Rectangle area, float y)
        {
            if (String.IsNullOrEmpty(text)) return;

            string[] parts = text.Replace("[pages]", _pages.Count.ToString()).Replace("[page]", _page.ToString()).Split('\t');
            float[] xs = { area.Left, area.Left + area.Width / 2f, area.Right };
            StringAlignment[] alignments = { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
            for (int i = 0; i < parts.Length && i < alignments.Length; i++)
            {
                using (StringFormat format = new StringFormat { Alignment = alignments[i] })
                    g.DrawString(parts[i], font, Brushes.Black, xs[i], y, format);
            }
        }
    }
}
