using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EldeTec.Tests
{
    public class PrintTests
    {
        static RichTextBoxDocument Document(RichTextBox box)
        {
            RichTextBoxDocument doc = new RichTextBoxDocument(box);
            doc.Header = "Tester";
            doc.Footer = "left\tmiddle\tPage [page] of [pages]";
            return doc;
        }

        /// <summary>Prints to the default queue (CUPS PDF) and returns the PDF it writes into ~/PDF.</summary>
        static string PrintToPdf(PrintDocument doc)
        {
            Assert.True(PrinterSettings.InstalledPrinters.Count > 0,
                "No printer queue: printing needs CUPS with a default PDF queue (see README, .ci/run).");
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(dir);
            string[] before = Directory.GetFiles(dir);
            doc.PrintController = new StandardPrintController();
            doc.Print();
            for (int i = 0; i < 300; i++, Thread.Sleep(200))
            {
                string pdf = Directory.GetFiles(dir, "*.pdf").Except(before).FirstOrDefault();
                if (pdf != null && Poppler("pdfinfo", pdf).Contains("Pages:")) return pdf;
            }
            throw new Exception("No new PDF appeared in " + dir);
        }

        static string Poppler(string tool, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        static int PdfPages(string pdf)
        {
            string line = Poppler("pdfinfo", pdf).Split('\n').First(l => l.StartsWith("Pages:"));
            return int.Parse(line.Substring(6).Trim());
        }

        static string PdfText(string pdf, int page)
        {
            return Poppler("pdftotext", string.Format("-f {0} -l {0} {1} -", page, pdf));
        }

        [Fact]
        public void LongTextPrintsOverSeveralPagesWithHeaderAndFooter()
        {
            string text = string.Join(" ", Enumerable.Range(1, 200).Select(i => "word" + i)) + "\n"
                + string.Join("\n", Enumerable.Range(1, 150).Select(i => "Line " + i + " of a long details print"));
            string pdf = PrintToPdf(Document(new RichTextBox { Text = text }));
            int pages = PdfPages(pdf);
            Assert.True(pages > 2, pages + " page(s)");
            Assert.Contains("word200", PdfText(pdf, 1));
            Assert.Contains("Tester", PdfText(pdf, 2));
            Assert.Contains("Page 2 of " + pages, PdfText(pdf, 2));
            Assert.Contains("Line 150 ", PdfText(pdf, pages));

            RichTextBoxDocument preview = Document(new RichTextBox { Text = text });
            PreviewPrintController controller = new PreviewPrintController();
            preview.PrintController = controller;
            preview.Print();
            Assert.Equal(pages, controller.GetPreviewPageInfo().Length);
        }

        [Fact]
        public void PageBreakStartsANewPage()
        {
            // As PrintManager fills its print box: its font, disposed after, and a break between items.
            Font font = new Font(FontFamily.GenericSerif, 11);
            RichTextBox box = new RichTextBox { Font = font };
            box.AppendText("First task\r\n");
            box.SelectedText = RichTextBoxDocument.PageBreak;
            box.AppendText("Second task\r\n");
            font.Dispose();

            string pdf = PrintToPdf(Document(box));
            Assert.Equal(2, PdfPages(pdf));
            Assert.DoesNotContain("Second task", PdfText(pdf, 1));
            Assert.Contains("Second task", PdfText(pdf, 2));
            Assert.Contains("Page 2 of 2", PdfText(pdf, 2));
        }
    }
}
