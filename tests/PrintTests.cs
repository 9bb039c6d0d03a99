/*
 * Checks printing of the task list, the note list and task details by driving File > Print, Print
 * Preview and Page Setup through their dialogs, then reading the PDF that a default PDF print
 * queue writes into ~/PDF. Each test calls Start, which sets form, and xUnit's Dispose closes that
 * window afterwards. Print paths go through NextPdf, which lists the folder before printing and
 * polls for a new file. The Poppler tools pdfinfo and pdftotext turn that file into page counts
 * and text, and Rows counts matching lines. Preview checks count PrintPage events instead of
 * reading a PDF.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EldeTec.UserControls;
using Xunit;

namespace EldeTec.Tests
{
    public class PrintTests : IDisposable
    {
        /// <summary>
        /// Set by Start, read through reflection by Get and closed by Dispose.
        /// </summary>
        MainForm form;

        public void Dispose()
        {
            // xUnit builds a new instance for each test and disposes it after the test, so every
            // test's window is closed even when an assertion fails.
            TestSupport.CloseWindow(form);
        }

        /// <summary>Runs the print job and returns the PDF that the default queue writes into ~/PDF.</summary>
        static string NextPdf(Action print)
        {
            // Fails at once with a readable message instead of polling for a full minute when no
            // queue is installed.
            Assert.True(PrinterSettings.InstalledPrinters.Count > 0,
                "No printer queue: printing needs CUPS with a default PDF queue (see README, .ci/run).");
            string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            Directory.CreateDirectory(dir);
            // Files already in the folder, such as earlier prints, are left out by Except, which
            // compares full paths.
            string[] before = Directory.GetFiles(dir);
            print();
            // Up to 300 tries with a 200 ms sleep after each, so about 60 seconds before giving
            // up.
            for (int i = 0; i < 300; i++, Thread.Sleep(200))
            {
                string pdf = Directory.GetFiles(dir, "*.pdf").Except(before).FirstOrDefault();
                // A new file can appear before the queue has finished writing it, so it is
                // returned only once pdfinfo reports a Pages: line.
                if (pdf != null && Poppler("pdfinfo", pdf).Contains("Pages:")) return pdf;
            }
            throw new Exception("No new PDF appeared in " + dir);
        }

        static string Poppler(string tool, string args)
        {
            // Output is redirected so callers can parse it, but only standard output is returned.
            ProcessStartInfo info = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                // Reading to the end before WaitForExit stops the tool from blocking on a full
                // output pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        static int PdfPages(string pdf)
        {
            // pdfinfo prints a line such as "Pages:           2"; Substring(6) drops the label and
            // Trim leaves "2". First throws if no such line is present.
            string line = Poppler("pdfinfo", pdf).Split('\n').First(l => l.StartsWith("Pages:"));
            return int.Parse(line.Substring(6).Trim());
        }

        static string PdfText(string pdf, int page)
        {
            // Index 0 is used twice so first and last page match; page 2 gives "-f 2 -l 2 file.pdf
            // -", and the final "-" sends the text to standard output.
            return Poppler("pdftotext", string.Format("-f {0} -l {0} {1} -", page, pdf));
        }

        static string PdfText(string pdf)
        {
            // Text of every page, with pages following one another.
            return Poppler("pdftotext", pdf + " -");
        }

        /// <summary>Starts the main window in a fresh settings folder with the given tasks.</summary>
        void Start(int tasks)
        {
            form = TestSupport.StartWindow();
            for (int i = 1; i <= tasks; i++)
                App.Tasks.Add(new Task("Task number " + i));
            // Pumps pending messages so the window can catch up with the added tasks before the
            // test acts on it.
            Application.DoEvents();
        }

        T Get<T>(string name)
        {
            // Reaches private MainForm fields by name. A misspelt name makes GetField return null,
            // so GetValue then throws.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>File > Print, OK in the print dialog; returns the PDF printed.</summary>
        string PrintFromMenu()
        {
            // The second delegate gets the opened print dialog and presses its accept button.
            return NextPdf(() => TestSupport.AnswerDialogs(() => Get<ToolStripItem>("printMenuItem").PerformClick(),
                dialog => ((Button)dialog.AcceptButton).PerformClick()));
        }

        /// <summary>
        /// File > Print Preview; returns the number of pages the preview renders. The preview
        /// control renders its document when it paints: it is made to render again and the
        /// document's pages are counted.
        /// </summary>
        int PreviewFromMenu()
        {
            int pages = 0;
            TestSupport.AnswerDialogs(() => Get<ToolStripItem>("printPreviewMenuItem").PerformClick(), preview =>
            {
                // Single throws unless the preview holds exactly one PrintPreviewControl among its
                // direct children.
                PrintPreviewControl control = preview.Controls.OfType<PrintPreviewControl>().Single();
                bool rendered = false;
                // Handlers are attached before InvalidatePreview, so only the forced render is
                // counted, starting from zero.
                control.Document.PrintPage += (sender, e) => pages++;
                control.Document.EndPrint += (sender, e) => rendered = true;
                control.InvalidatePreview();
                // Waits up to 250 × 20 ms, about 5 seconds, pumping messages so the render can
                // run. If EndPrint never fires, the pages counted so far are returned.
                for (int i = 0; i < 250 && !rendered; i++, Thread.Sleep(20))
                    Application.DoEvents();
                preview.Close();
            });
            return pages;
        }

        static int Rows(string text, string start)
        {
            // Counts lines that begin with the prefix. "Task number 1\nTask number 2\nDue" with
            // "Task number " gives 2.
            return text.Split('\n').Count(l => l.StartsWith(start));
        }

        [Fact]
        public void TaskListPrintsOnSeveralPagesAndPreviewShowsThem()
        {
            // 80 tasks need more than one portrait page, and the test expects exactly two.
            Start(80);
            App.Tasks[2].Due = new DateTime(2026, 5, 4);
            // Tests of the list print set this; the details test further down leaves it unset and
            // gets a page for each selected task.
            App.Settings.PrintListView = true;

            string pdf = PrintFromMenu();

            Assert.Equal(2, PdfPages(pdf));
            string first = PdfText(pdf, 1), last = PdfText(pdf, 2);
            // The trailing "\n" keeps "Task number 1" from matching "Task number 10" to "Task
            // number 19".
            Assert.Contains("Task number 1\n", first);
            Assert.Contains("Task number 80\n", last);
            Assert.Equal(80, Rows(first + last, "Task number "));
            Assert.Contains(new DateTime(2026, 5, 4).ToShortDateString(), first);
            // Only the third task has a due date, so the other rows must not show
            // DateTime.MinValue as a date.
            Assert.DoesNotContain(DateTime.MinValue.ToShortDateString(), first);
            // The preview must render the same two pages as the printed PDF.
            Assert.Equal(2, PreviewFromMenu());
        }

        [Fact]
        public void PrintingAllAfterASelectionPrintsEveryTask()
        {
            Start(80);
            App.Settings.PrintListView = true;
            DataGridView grid = Get<DataGridView>("taskListView");
            grid.ClearSelection();
            // Only the fifth row stays selected, so a Selection print holds one task.
            grid.Rows[4].Selected = true;
            string selection = NextPdf(() => TestSupport.AnswerDialogs(() => Get<ToolStripItem>("printMenuItem").PerformClick(), dialog =>
            {
                Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
                // Walks every descendant depth first, because the radio button can sit inside a
                // group box rather than on the dialog. all is declared null first so the lambda
                // can call itself.
                all = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                all(dialog).OfType<RadioButton>().Single(r => r.Text.Contains("Selection")).Checked = true;
                ((Button)dialog.AcceptButton).PerformClick();
            }));
            Assert.Equal(1, Rows(PdfText(selection), "Task number "));
            // A later print with the dialog's default range must print every task, not the earlier
            // selection.
            Assert.Equal(80, Rows(PdfText(PrintFromMenu()), "Task number "));
        }

        [Fact]
        public void APageRangeStartsWhereThatPageStartsInTheWholePrint()
        {
            Start(80);
            App.Settings.PrintListView = true;
            string whole = PrintFromMenu();
            // If page one holds 45 rows, the page 2 print must start at "Task number 46" and hold
            // 35 rows.
            int onFirst = Rows(PdfText(whole, 1), "Task number ");

            string second = NextPdf(() => TestSupport.AnswerDialogs(() => Get<ToolStripItem>("printMenuItem").PerformClick(), dialog =>
            {
                Func<Control, System.Collections.Generic.IEnumerable<Control>> all = null;
                all = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                // Single throws unless exactly one radio button's text contains "ges".
                RadioButton pages = all(dialog).OfType<RadioButton>().Single(r => r.Text.Contains("ges"));
                pages.Checked = true;
                // Every text box beside that radio gets "2", so the range runs from page 2 to page
                // 2.
                foreach (TextBox box in pages.Parent.Controls.OfType<TextBox>())
                    box.Text = "2";
                ((Button)dialog.AcceptButton).PerformClick();
            }));

            Assert.Equal(2, PdfPages(whole));
            Assert.Equal(1, PdfPages(second));
            Assert.Equal("Task number " + (onFirst + 1), PdfText(second).Split('\n').First(l => l.StartsWith("Task number ")));
            Assert.Equal(80 - onFirst, Rows(PdfText(second), "Task number "));
        }

        [Fact]
        public void NotebookPrintsItsNoteList()
        {
            // No tasks, so any "Task number" text in the PDF would mean the task list was printed.
            Start(0);
            for (int i = 1; i <= 100; i++)
                App.Notes.Add(new Note("Note number " + i));
            // Index 1 is the second tab, which this test treats as the notebook.
            Get<TabControl>("tabControl1").SelectedIndex = 1;
            App.Settings.PrintListView = true;

            string pdf = PrintFromMenu();

            Assert.Equal(2, PdfPages(pdf));
            // The "\n" keeps "Note number 1" from matching notes 10 to 19 and 100.
            Assert.Contains("Note number 1\n", PdfText(pdf, 1));
            Assert.Contains("Note number 100\n", PdfText(pdf, 2));
            Assert.DoesNotContain("Task number", PdfText(pdf));
        }

        [Fact]
        public void DetailsPrintTheSelectedTasksWithTheirNotesOnePerPage()
        {
            Start(10);
            // Index 4 is "Task number 5", since indexes start at 0 and names at 1.
            App.Tasks[4].Note = "Ring the plumber at noon";
            // A long note runs on over further pages.
            App.Tasks[7].Note = "Bring the receipts\n" + string.Join(" ", Enumerable.Range(1, 200).Select(i => "word" + i)) + "\n"
                + string.Join("\n", Enumerable.Range(1, 150).Select(i => "Line " + i + " of a long details print"));
            DataGridView grid = Get<DataGridView>("taskListView");
            grid.ClearSelection();
            // The assignment chain selects the fifth and eighth rows together.
            grid.Rows[4].Selected = grid.Rows[7].Selected = true;

            string pdf = PrintFromMenu();

            int count = PdfPages(pdf);
            // The long note on the eighth task must push the print past two pages.
            Assert.True(count > 2, count + " page(s)");
            string[] pages = Enumerable.Range(1, count).Select(i => PdfText(pdf, i)).ToArray();
            Assert.Contains("Task number 5", pages[0]);
            Assert.Contains("Ring the plumber at noon", pages[0]);
            Assert.DoesNotContain("Task number 8", pages[0]);
            Assert.Contains("Task number 8", pages[1]);
            Assert.Contains("Bring the receipts", pages[1]);
            Assert.Contains("word200", pages[1]);
            Assert.Contains("Line 150 ", pages[count - 1]);
            // Unselected tasks must not be printed; the "\n" keeps "Task number 1" from matching
            // "Task number 10".
            Assert.DoesNotContain("Task number 1\n", string.Concat(pages));
            // The footer counts the total of all pages, including the pages the long note runs on
            // to.
            Assert.Contains("Page 2 of " + count, pages[1]);
            Assert.Equal(count, PreviewFromMenu());
        }

        [Fact]
        public void PageSetupTurnsThePageAndHidesAColumn()
        {
            Start(80);
            App.Settings.PrintListView = true;
            string portrait = PrintFromMenu();

            // The second of the columns with a blank header, such as the star.
            DataGridViewColumn blank = Get<TaskListView>("taskListView").Columns.Cast<DataGridViewColumn>().Where(c => c.HeaderText == "").OrderBy(c => c.DisplayIndex).ElementAt(1);
            // ColumnPrintVisibilities is indexed by the column's Index, not its DisplayIndex.
            Assert.True(App.Settings.ColumnPrintVisibilities[blank.Index]);
            TestSupport.AnswerDialogs(() => Get<ToolStripItem>("pageSetupMenuItem").PerformClick(), setup =>
            {
                ((RadioButton)setup.Controls.Find("landscapeRadio", true)[0]).Checked = true;
                TestSupport.AnswerDialogs(() => ((Button)setup.Controls.Find("columnsButton", true)[0]).PerformClick(), picker =>
                {
                    ListViewItem[] rows = picker.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().ToArray();
                    rows.Single(i => i.Text == "Priority").Checked = false;
                    // Unchecks the second blank-titled row; the check below confirms it maps to
                    // the column chosen above.
                    rows.Where(i => i.Text == "").ElementAt(1).Checked = false;
                    ((MyImageButton)picker.Controls["okButton"]).Button.PerformClick();
                });
                ((Button)setup.AcceptButton).PerformClick();
            });
            // Confirms the picker row and the chosen column are the same one.
            Assert.False(App.Settings.ColumnPrintVisibilities[blank.Index]);
            string landscape = PrintFromMenu();

            // pdfinfo gives the page size as width x height, so the two numbers swap in landscape.
            Assert.Contains("595 x 841", Poppler("pdfinfo", portrait));
            Assert.Contains("841 x 595", Poppler("pdfinfo", landscape));
            // A landscape page is shorter, so fewer rows fit on it.
            Assert.True(Rows(PdfText(landscape, 1), "Task number ") < Rows(PdfText(portrait, 1), "Task number "));
            Assert.Contains("Priority", PdfText(portrait, 1));
            Assert.DoesNotContain("Priority", PdfText(landscape));
            // The priority column's values must be gone as well as its header.
            Assert.DoesNotContain("Low", PdfText(landscape));
            // Columns that were not unchecked must still print.
            Assert.Contains("Due Date", PdfText(landscape, 1));
        }
    }
}
