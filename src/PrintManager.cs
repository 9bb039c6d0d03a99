/*
 * Prints the task list or the notebook in one of two ways, chosen by App.Settings.PrintListView:
 * as a scaled grid drawn page by page through a PrintDocument, or as rich-text detail pages built
 * in a NoteBox and printed through a RichTextBoxDocument. For the grid, PrintCommand or
 * PrintPreviewCommand first calls Paginate, which measures the fonts, works out row heights, rows
 * per page and per-column print widths, and stores them in fields. The PrintDocument events then
 * take over: BeginPrint makes the fonts and captures the selected rows, each PrintPage draws one
 * page and moves the starting row forward, and EndPrint releases the fonts.
 * App.Settings.ShowNotebook decides whether tasks and the task grid or notes and the notebook grid
 * are used throughout. Fonts come from MakeFonts and must be released by exactly one matching
 * DisposeFonts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using EldeTec.Sync;
using System.ComponentModel;
using EldeTec.Properties;
using System.Diagnostics;
using EldeTec.Forms;

namespace EldeTec
{
    /// <summary>
    /// Owns one PrintDocument for grid output and one RichTextBoxDocument for detail output, and
    /// keeps the page position and layout measurements in fields that Paginate writes and the page
    /// handlers read.
    /// </summary>
    class PrintManager
    {
        readonly PrintDialog _printDialog;
        /// <summary>
        /// Replaced by a new dialog on each preview and disposed by the using block when that
        /// preview closes.
        /// </summary>
        CoolPrintPreview.CoolPrintPreviewDialog _printPreviewDialog;
        readonly PrintDocument _printDocument;
        /// <summary>
        /// Box the detail text is written into; the rich document at _richDocument is built over
        /// this same box.
        /// </summary>
        readonly NoteBox _printBox;
        readonly RichTextBoxDocument _richDocument;
        readonly TaskListView _taskListView;
        readonly FilterTreeView _filterTreeView;
        readonly MainForm _parent;
        readonly NotebookView _notebookView;
        readonly NotebookFilterView _nbFilterView;
        /// <summary>
        /// Created by MakeFonts and disposed by DisposeFonts; these three fields are only valid
        /// between those two calls.
        /// </summary>
        Font _printFont;
        Font _headerFont;
        Font _footerFont;

        /// <summary>
        /// One-based number of the page being drawn, shown centred in the footer and compared with
        /// _maxPage.
        /// </summary>
        int _page;
        /// <summary>
        /// True while a preview is running; it makes BeginPrint restart at page one and makes the
        /// page handler ignore _maxPage.
        /// </summary>
        bool _preview;
        /// <summary>
        /// Position in the row sequence where the next page starts; when a selection is printed
        /// this counts positions in _printIndexes, not task indexes.
        /// </summary>
        int _pageTopIndex;
        /// <summary>
        /// Page count returned by Paginate, used for the dialog's page range and as the last page
        /// when all pages are printed.
        /// </summary>
        int _totalPages;
        /// <summary>
        /// Last page to print outside preview; the page handler stops here even if rows remain.
        /// </summary>
        int _maxPage;
        /// <summary>
        /// Rows that fit below the header, computed by Paginate from the page height and
        /// _lineHeight.
        /// </summary>
        int _linesOnPage;
        /// <summary>
        /// Sorted grid row indexes of the selected rows, captured in BeginPrint.
        /// </summary>
        int[] _printIndexes;

        /// <summary>
        /// Set in Paginate to the print font height divided by 16, so a 15-unit font height gives
        /// 0.9375.
        /// </summary>
        float _imageZoom;                 //Percentage to zoom images so they'll fit the rows.
        /// <summary>
        /// Starts as 16 times _imageZoom, which equals the print font height, then Paginate
        /// replaces it with the total width of all visible image columns.
        /// </summary>
        float _zoomedImageWidth;          //Computed width of the small zoomed images

        /// <summary>
        /// Text starts Padding plus one unit inside the frame, and each row height adds it twice.
        /// </summary>
        const float Padding = 2;            //Pixel height between lines
        /// <summary>
        /// Added after every visible column when drawing; Paginate reserves one fewer gap than the
        /// number of visible columns.
        /// </summary>
        const float GapWidth = 5;           //The space between columns

        /// <summary>
        /// Filled by Paginate as image widths plus text widths plus the gaps between columns.
        /// </summary>
        float _totalPrintWidth;             //Total width of all the visible columns
        /// <summary>
        /// Always 0.75 from GetPrintScale, both when measuring and when drawing, so the two agree.
        /// </summary>
        float _printScale;                  //Scale factor used to shrink the view down to look pretty
        float _printFontHeight;              //Height of the print font
        float _headerFontHeight;             //The height of the header font
        float _footerFontHeight;             //The height of the footer font
        /// <summary>
        /// Header font height plus twice Padding plus one, raised to at least _lineHeight; an
        /// 18-unit header font gives 23.
        /// </summary>
        float _headerHeight;                 //The total height of the header row
        /// <summary>
        /// Print font height plus twice Padding plus one; a 15-unit print font gives 20.
        /// </summary>
        float _lineHeight;                   //The total height of a text row
        /// <summary>
        /// Footer font height plus one Padding; Paginate removes it from the bottom of the usable
        /// page.
        /// </summary>
        float _footerHeight;                 //The total height of the footer row

        /// <summary>
        /// Layout of one grid column; the arrays store entries at the column's display position, so
        /// looping in array order draws columns left to right as the grid shows them.
        /// </summary>
        struct ColumnData
        {
            public bool isVisible;       //Is the column visible?
            /// <summary>
            /// Index into the grid's Columns and into the per-column settings arrays, which can
            /// differ from the display position.
            /// </summary>
            public int columnIndex;      //Which column in the DGV is this?
            public int displayIndex;     //Display position in the columns
            /// <summary>
            /// Set by ZoomTextWidths or ZoomImageWidths; text cells are drawn this wide, and
            /// task-grid icons are drawn as squares of this size.
            /// </summary>
            public float printWidth;     //Width to print the column
            /// <summary>
            /// For text columns this is the column's fill weight from settings, or zero when
            /// hidden; for image columns it is the print font height.
            /// </summary>
            public float displayWidth;   //Width to display the column
            /// <summary>
            /// True for image and checkbox grid columns, which are drawn as icons instead of text.
            /// </summary>
            public bool isImage;          //Is this column an image (or to be zoomed)
        }

        /// <summary>
        /// One entry per task grid column, left at default values until Paginate fills them; a
        /// default entry has isVisible false and every loop skips it.
        /// </summary>
        ColumnData[] _columnData;
        /// <summary>
        /// Same as _columnData, but for the notebook grid's columns.
        /// </summary>
        ColumnData[] _nbColumnData;

        /// <summary>
        /// Connects both documents' events to this manager; the two column arrays are sized once
        /// here from the grids' column counts at that moment.
        /// </summary>
        public PrintManager(MainForm parent,TaskListView tlv, FilterTreeView ftv, NotebookView nbv,
                            NotebookFilterView nbfv, float dpi, NoteBox printBox)
        {
            _parent = parent;
            _printBox = printBox;
            _printDialog = new PrintDialog();
            _printDocument = new PrintDocument();
            // The rich document prints whatever PrintToPrintBox or PrintNoteToPrintBox has written
            // into printBox.
            _richDocument = new RichTextBoxDocument(printBox);

            // Shows the newer-style Windows print dialog.
            _printDialog.UseEXDialog = true;

            _taskListView = tlv;
            _filterTreeView = ftv;
            _notebookView = nbv;
            _nbFilterView = nbfv;

            // Passes the document's current controller to MyPrintController and installs the
            // result; the type check stops it from being wrapped a second time.
            if(_printDocument.PrintController is MyPrintController == false)
            _printDocument.PrintController = new MyPrintController(_printDocument.PrintController);

            // Both arrays are indexed by display position, which Measure*Columns takes from each
            // column's DisplayIndex.
            _columnData = new ColumnData[tlv.Columns.Count];
            _nbColumnData = new ColumnData[nbv.Columns.Count];

            // BeginPrint makes the fonts and takes the selection, PrintPage draws each page,
            // EndPrint frees the fonts, and QueryPageSettings stops the job once UserCancelled is
            // set.
            _printDocument.BeginPrint += new PrintEventHandler(printDocument_BeginPrint);
            _printDocument.EndPrint += new PrintEventHandler(printDocument_EndPrint);
            _printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
            _printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(printDocument_QueryPageSettings);

            // Only begin and end are hooked on the rich document, to create the fonts it borrows
            // and then release them.
            _richDocument.BeginPrint += new PrintEventHandler(richDocument_BeginPrint);
            _richDocument.EndPrint += new PrintEventHandler(richDocument_EndPrint);

        }

        /// <summary>
        /// Releases the fonts that richDocument_BeginPrint handed to the rich document.
        /// </summary>
        void richDocument_EndPrint(object sender, PrintEventArgs e)
        {
            DisposeFonts();
        }

        /// <summary>
        /// The fonts are passed to the rich document by reference, so they have to stay alive until
        /// richDocument_EndPrint disposes them.
        /// </summary>
        void richDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            MakeFonts();
            
            _richDocument.HeaderFont = _headerFont;
            _richDocument.FooterFont = _footerFont;

            //Print as well as preview: orientation, header and footer
            _richDocument.DefaultPageSettings.Landscape = App.Settings.Landscape;
            // The page header is the sync manager's Username.
            _richDocument.Header = ToodleSyncManager.Username;

            // Date, time and page text separated by tabs; the [page] and [pages] tokens are passed
            // literally inside the footer string.
            _richDocument.Footer = string.Format("{0}\t{1}\tPage [page] of [pages]", 
                DateTime.Today.ToShortDateString(), DateTime.Now.ToShortTimeString());
        }

        /// <summary>
        /// Static, so code outside this class can set it; printDocument_BeginPrint clears it at the
        /// start of every grid print.
        /// </summary>
        static public bool UserCancelled;

        /// <summary>
        /// QueryPageSettings is raised before each page, so setting Cancel here stops the job
        /// before the next page is drawn.
        /// </summary>
        void printDocument_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            if (UserCancelled) e.Cancel = true;
        }

        /// <summary>
        /// Drops every "\n" and then splits on "\r": "a\r\nb" gives "a" and "b", while "a\nb" gives
        /// the single line "ab".
        /// </summary>
        private string[] SplitIntoLines(string str)
        {
            return str.Replace("\n", null).Split('\r');
        } 

        /// <summary>
        /// Draws one page of the task grid and returns true while rows remain. It relies on
        /// Paginate having set the column widths, row heights and _linesOnPage, and on BeginPrint
        /// having made the fonts and filled _printIndexes.
        /// </summary>
        private bool PrintPage(Graphics g, RectangleF printArea)
        {
            // The notebook check comes before the null check because PrintNotesPage does its own
            // null check.
            if (App.Settings.ShowNotebook) return PrintNotesPage(g, printArea);

            // With no surface to draw on, the page reports that no pages follow.
            if (g == null) return false;

            // Drawing happens at 0.75 scale, so the area below is divided by the scale to still
            // fill the page.
            _printScale = GetPrintScale();
            g.ScaleTransform(_printScale, _printScale);


            // Only the size is divided: a 650 by 900 area becomes about 866.7 by 1200, while the
            // origin stays put, so under the transform a 100-unit margin lands 75 units in.
            printArea = ScaleRectangleF(printArea, _printScale);
            // Starting Padding plus one unit inside the frame keeps text and icons off the border
            // line.
            float x = printArea.Left + Padding + 1;
            float y = printArea.Top + Padding + 1;

            //Set the width to the max required for the columns
            printArea.Width = (int)_totalPrintWidth;

            // Copied after the width is narrowed, so the frame ends at the last column; its height
            // is set once the rows are drawn.
            RectangleF frame = printArea;

            // Stays false unless the row loop stops at the page limit with rows still to print.
            bool hasMorePages = false;

            // NoWrap keeps each cell on one line, and EllipsisCharacter shortens text that is
            // wider than the column.
            using (StringFormat format = new StringFormat())
            {
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

                //Write the header row
                foreach (ColumnData data in _columnData)
                {
                    // Columns hidden for printing are skipped, and they add no width or gap.
                    if (data.isVisible == false) continue;
                    {
                        // Image columns show a grey icon in the header instead of header text,
                        // picked by the column's Name and drawn as a square the width of the
                        // column.
                        if (data.isImage)//It's an image column
                        {
                            Image image = null;
                            // The column Name selects the icon; these names match the ones in the
                            // row switch below.
                            switch (_taskListView.Columns[data.columnIndex].Name)
                            {
                                case "IsCompleted": image = Resources.Unchecked_Checkbox_256; break;
                                case "Star": image = Resources.Star_Grey_256; break;
                                case "NextAction": image = Resources.Arrow_Grey_256; break;
                                case "Note": image = Resources.Note_Gray_256; break;
                                case "Repeat": image = Resources.Repeat_Grey_256; break;
                                case "TaskIcon": image = Resources.BulletTaskGrey; break;
                                case "RemindMe": image = Resources.Bell_Grey_256; break;
                            }

                            g.DrawImage(image, new RectangleF(x, y, data.printWidth, data.printWidth));
                        }
                        else //It's a text column
                        {
                            //Print the header for the text column
                            string str = _taskListView.Columns[data.columnIndex].HeaderText;
                            // Header text uses the header font and is trimmed to the column's
                            // print width.
                            g.DrawString(str, _headerFont, Brushes.Black,
                                new RectangleF(x, y, data.printWidth, _headerHeight), format);
                        }
                        //Get ready to print the next column
                        x += data.printWidth + GapWidth;
                    }
                } //end header row

                //Draw the light lines for the borders
                g.DrawLine(new Pen(Color.LightGray), printArea.Left, y + _headerFontHeight + Padding, printArea.Right, y + _headerFontHeight + Padding);

                //Advance y position for the detail rows
                y += _headerHeight;

                //Reset the x position to the left margin
                x = printArea.Left + Padding + 1;

                // Printing a selection with at least one selected row covers just those rows; any
                // other range, or a selection with nothing selected, covers every task.
                int numRows = _printDocument.PrinterSettings.PrintRange == PrintRange.Selection &&
                            _printIndexes.Length != 0 ? _printIndexes.Length : App.Tasks.Count;

                //Now do the regular rows
                for (int i = _pageTopIndex; i < numRows; ++i)
                {
                    // After _linesOnPage rows the next page's start is saved and the loop stops;
                    // with 40 rows per page starting at 0, rows 0 to 39 are drawn and row 40
                    // starts the next page. If the last row fits exactly, the loop ends normally
                    // and hasMorePages stays false.
                    if (i - _pageTopIndex >= _linesOnPage)
                    {
                        _pageTopIndex = i;
                        hasMorePages = true;
                        break;
                    }

                    // When printing a selection, i counts positions in the sorted _printIndexes
                    // and rowIndex is the grid row stored there.
                    int rowIndex = i;

                    if (_printDocument.PrinterSettings.PrintRange == PrintRange.Selection &&
                        _printIndexes.Length != 0)
                        rowIndex = _printIndexes[i];
                    
                    // The same index is used for App.Tasks and for the grid's Rows below, so both
                    // are read in the same order.
                    Task task = App.Tasks[rowIndex];
                    foreach (ColumnData data in _columnData)
                    {
                        if (data.isVisible == false) continue;
                        
                        if (data.isImage)//It's an image column
                        {
                            Image image;

                            // Each image column picks an icon from the task's state; a null image
                            // leaves that cell blank.
                            switch (_taskListView.Columns[data.columnIndex].Name)
                            {
                                // A subtask gets the subtask icon; a parent shows minus when open
                                // and plus when closed; any other task gets a plain bullet.
                                case "TaskIcon":
                                    if (task.IsSubtask) image = Resources.Subtask1_16;
                                    else if (task.HasSubtasks)
                                        image = task.IsOpen ? Resources.Bullet_Blue_Minus_256 : Resources.Bullet_Blue_Plus_256;
                                    else image = Resources.Bullet_Blue_Normal_256;
                                    break;
                                case "IsCompleted":
                                    // The checkbox icon shows whether the task is complete.
                                    image = task.IsComplete ? Resources.Checked_Checkbox_256 : Resources.Unchecked_Checkbox_256;
                                    break;
                                case "Star":
                                    // Star, next action, note and repeat icons appear only when
                                    // the task has that property.
                                    image = task.Star ? Resources.Star_Filled_256 : null; break;
                                case "NextAction":
                                    image = task.IsNextAction ? Resources.Arrow_256 : null; break;
                                // A bell is shown only when a reminder is set: coloured while
                                // ReminderTime is still ahead of now, grey once it has passed.
                                case "RemindMe":
                                    if (task.RemindMe) image = task.ReminderTime > DateTime.Now ? Resources.Bell_256 : Resources.Bell_Grey_256;
                                    else image = null;
                                    break;
                                case "Note": image = task.HasNote ? Resources.Note_256 : null; break;
                                // Frequency 0 means no repeat; otherwise the regenerate icon or
                                // the repeat icon is chosen by Regenerate.
                                case "Repeat":
                                    if (task.Frequency == 0) image = null;
                                    else if (task.Regenerate) image = Resources.Regenerate_256;
                                    else image = Resources.Repeat_256;
                                    break;
                                // Any other image column draws nothing.
                                default: image = null; break;
                            }
                            // Icons are drawn as squares as wide as the column, starting at the
                            // row's top.
                            if (image != null)
                                g.DrawImage(image, new RectangleF(x, y, data.printWidth, data.printWidth));
                        }
                        else //It's a text column
                        {
                            string str = "";

                            // Cells are read from the grid, so the printed text follows the grid's
                            // current values and row order.
                            DataGridViewCell cell = _taskListView.Rows[rowIndex].Cells[data.columnIndex];

                            // A null value leaves the cell blank. Otherwise DateTime.MinValue
                            // prints as blank, other dates use the short date form, ReminderType
                            // and StatusType go through the type converter of the task's own
                            // property, and anything else uses ToString. Text equal to "None" is
                            // skipped in every column except Title.
                            if (cell.Value != null)
                            {
                                //Get the display text of the cell (by its value: Mono's bound cells have no value type)
                                if (cell.Value is DateTime)
                                    str = (DateTime)cell.Value == DateTime.MinValue ? "" : ((DateTime)cell.Value).ToShortDateString();
                                else if (cell.Value is ReminderType)
                                    str = (string)TypeDescriptor.GetConverter(task.Reminder).ConvertTo(task.Reminder,typeof(string));
                                else if (cell.Value is StatusType)
                                    str = (string)TypeDescriptor.GetConverter(task.Status).ConvertTo(task.Status,typeof(string));
                                else str = cell.Value.ToString();

                                //Indent the task if it's a subtask
                                string propName = _taskListView.Columns[data.columnIndex].DataPropertyName;
                                // The title gets four leading spaces only for a subtask for which
                                // App.Tasks.IsFiltered returns true on its parent.
                                if (task.IsSubtask && propName == "Title" && App.Tasks.IsFiltered(task.Parent))
                                    str = @"    " + str;

                                //Don't print the status field if it's Not Set:
                                if(propName == "Title" || str != "None")
                                    g.DrawString(str, _printFont, Brushes.Black,
                                        new RectangleF(x, y, data.printWidth, _lineHeight), format);
                            }
                        }
                        //Get ready to print the next column
                        x += data.printWidth + GapWidth;
                    }
                    // The light separator sits just below the text of each row, at font height
                    // plus Padding.
                    g.DrawLine(new Pen(Color.LightGray), printArea.Left, y + _printFontHeight + Padding,
                                                        printArea.Right, y + _printFontHeight + Padding);

                    //Advance to the next line
                    y += _lineHeight;

                    // Every row starts again at the left edge of the frame.
                    x = printArea.Left + Padding + 1;
                } //end row for each
            } //end page
            // Moves the bottom up by 2 units, so the column lines and the frame end just above
            // where the next row would start.
            y -= 2;
            // The column dividers start at the frame's left edge and step by each visible column's
            // width plus GapWidth.
            float cx = printArea.Left;
            //print light grey column lines
            foreach (ColumnData data in _columnData)
            {
                if (data.isVisible == false) continue;
                // No divider is drawn at x equal to 0; with a positive left margin the first
                // divider falls on the frame's left side.
                if (cx > 0)
                    g.DrawLine(new Pen(Color.LightGray), cx, frame.Top, cx, y);
                
                cx += data.printWidth + GapWidth;
            }

            //Bottom of frame
            frame.Height = (int)y - frame.Top;
            // Uses the unrounded total width here, where printArea was cut to whole units.
            frame.Width = _totalPrintWidth; 

            // The black outline covers the header and every row drawn on this page.
            g.DrawRectangle(new Pen(Color.Black), frame.Left, frame.Top, frame.Width, frame.Height);

            //Create the footer
            float ty = frame.Bottom + Padding;
            // All three footer parts share one rectangle and differ only in alignment: date and
            // time on the right, page number in the centre, user and filter on the left.
            using (StringFormat format = new StringFormat())
            {
                //Print the totals
                format.Alignment = StringAlignment.Far;
                // Read when the page is drawn, so each page shows the time it was rendered.
                DateTime now = DateTime.Now;
                string str = now.ToShortDateString() + " " + now.ToShortTimeString();
                g.DrawString(str, _footerFont, Brushes.Black,
                    new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);

                format.Alignment = StringAlignment.Center;
                // Shows _page, which the PrintPage event handler increments after each page.
                g.DrawString(_page.ToString(), _footerFont, Brushes.Black,
                    new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);

                // The left text combines the sync manager's Username with the task filter's
                // display string.
                string strFilter = ToodleSyncManager.Username + " - " + _filterTreeView.FilterDisplayString;
                if (!String.IsNullOrEmpty(strFilter))
                {
                    // Left-aligned, so it shares the line with the centred page number and the
                    // right-aligned time.
                    format.Alignment = StringAlignment.Near;
                    g.DrawString(strFilter, _footerFont, Brushes.Black,
                        new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);
                }
                
            }

            // Tells the event handler whether another page is needed; that handler may still stop
            // at _maxPage.
            return hasMorePages;
        }

        /// <summary>
        /// Draws one page of the notebook grid the same way PrintPage draws tasks, using
        /// _nbColumnData and App.Notes. It differs in a few places: only the "IconImage" column
        /// gets an icon, icons are squares of _zoomedImageWidth, cell text is plain ToString with
        /// no subtask indent, and the footer uses the notebook filter.
        /// </summary>
        private bool PrintNotesPage(Graphics g, RectangleF printArea)
        {
            // With no surface to draw on, the page reports that no pages follow.
            if (g == null) return false;

            Trace.WriteLine("Print notes page");

            // Same 0.75 scale and scaled area as PrintPage, so Paginate's measurements fit here
            // too.
            _printScale = GetPrintScale();
            g.ScaleTransform(_printScale, _printScale);

            printArea = ScaleRectangleF(printArea, _printScale);
            float x = printArea.Left + Padding + 1;
            float y = printArea.Top + Padding + 1;

            //Set the width to the max required for the columns
            printArea.Width = (int)_totalPrintWidth;

            // Copied after the width is cut to whole units; unlike PrintPage, the frame width is
            // not reset later.
            RectangleF frame = printArea;

            bool hasMorePages = false;

            // NoWrap keeps each cell on one line, and EllipsisCharacter shortens text that is
            // wider than the column.
            using (StringFormat format = new StringFormat())
            {
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

                //Write the header row
                foreach (ColumnData data in _nbColumnData)
                {
                    if (data.isVisible == false) continue;
                    {
                        if (data.isImage)//It's an image column
                        {
                            Image image = null;

                            string colName = _notebookView.Columns[data.columnIndex].Name;

                            // Only the "IconImage" column gets a header icon; other image columns
                            // leave the header blank but still take their width.
                            if (colName == "IconImage") image = Resources.Note_Gray_256;

                            // Icons are drawn as squares of _zoomedImageWidth, which Paginate set
                            // to the total of all visible image columns.
                            if (image != null) g.DrawImage(image, new RectangleF(x, y, _zoomedImageWidth, _zoomedImageWidth));
                        }
                        else //It's a text column
                        {
                            //Print the header for the text column
                            string str = _notebookView.Columns[data.columnIndex].HeaderText;
                            g.DrawString(str, _headerFont, Brushes.Black,
                                new RectangleF(x, y, data.printWidth, _headerHeight), format);
                        }
                        //Get ready to print the next column
                        x += data.printWidth + GapWidth;
                    }
                } //end header row

                //Draw the light lines for the borders
                g.DrawLine(new Pen(Color.LightGray), printArea.Left, y + _headerFontHeight + Padding, printArea.Right, y + _headerFontHeight + Padding);

                //Advance y position for the detail rows
                y += _headerHeight;

                //Reset the x position to the left margin
                x = printArea.Left + Padding + 1;

                // Printing a selection with at least one selected row covers just those notes;
                // otherwise every note is printed.
                int numRows = _printDocument.PrinterSettings.PrintRange == PrintRange.Selection &&
                            _printIndexes.Length != 0 ? _printIndexes.Length : App.Notes.Count;

                //Now do the regular rows
                for (int i = _pageTopIndex; i < numRows; ++i)
                {
                    // Same page break as PrintPage: after _linesOnPage rows the next start index
                    // is saved and more pages are reported.
                    if (i - _pageTopIndex >= _linesOnPage)
                    {
                        _pageTopIndex = i;
                        hasMorePages = true;
                        break;
                    }

                    int rowIndex = i;

                    // Maps the position within the selection to the grid row it holds.
                    if (_printDocument.PrinterSettings.PrintRange == PrintRange.Selection &&
                        _printIndexes.Length != 0)
                        rowIndex = _printIndexes[i];

                    foreach (ColumnData data in _nbColumnData)
                    {
                        if (data.isVisible == false) continue;

                        if (data.isImage)//It's an image column
                        {
                            string colName = _notebookView.Columns[data.columnIndex].Name;
                            Image image;

                            // Every row's "IconImage" cell uses the same document icon, whatever
                            // the note holds.
                            if (colName == "IconImage") image = Resources.EmptyDoc16;
                            else image = null;

                            if (image != null)
                                g.DrawImage(image, new RectangleF(x, y, _zoomedImageWidth, _zoomedImageWidth));
                        }
                        else //It's a text column
                        {
                            string str = "";

                            // The grid row index is used directly, and App.Notes is not read here.
                            DataGridViewCell cell = _notebookView.Rows[rowIndex].Cells[data.columnIndex];

                            if (cell.Value != null)
                            {
                                //Get the display text of the cell
                                
                                str = cell.Value.ToString();

                                //Don't print the status field if it's Not Set:
                                string propName = _notebookView.Columns[data.columnIndex].DataPropertyName;

                                // Text equal to "None" is skipped in every column except Title, as
                                // in the task grid.
                                if (propName == "Title" || str != "None")
                                    g.DrawString(str, _printFont, Brushes.Black,
                                        new RectangleF(x, y, data.printWidth, _lineHeight), format);
                            }
                        }
                        //Get ready to print the next column
                        x += data.printWidth + GapWidth;
                    }
                    // The light separator sits just below the text of each row, at font height
                    // plus Padding.
                    g.DrawLine(new Pen(Color.LightGray), printArea.Left, y + _printFontHeight + Padding,
                                                        printArea.Right, y + _printFontHeight + Padding);

                    //Advance to the next line
                    y += _lineHeight;

                    x = printArea.Left + Padding + 1;
                } //end row for each
            } //end page
            // Moves the bottom up by 2 units before drawing the dividers and the frame.
            y -= 2;
            float cx = printArea.Left;
            //print light grey column lines
            foreach (ColumnData data in _nbColumnData)
            {
                if (data.isVisible == false) continue;
                // No divider is drawn at x equal to 0; with a positive left margin the first
                // divider lies on the frame's left side.
                if (cx > 0)
                    g.DrawLine(new Pen(Color.LightGray), cx, frame.Top, cx, y);

                cx += data.printWidth + GapWidth;
            }

            //Bottom of frame
            frame.Height = (int)y - frame.Top;
            
            // The frame width here is _totalPrintWidth cut to whole units.
            g.DrawRectangle(new Pen(Color.Black), frame.Left, frame.Top, frame.Width, frame.Height);

            //Create the footer
            float ty = frame.Bottom + Padding;
            using (StringFormat format = new StringFormat())
            {
                //Print the totals
                format.Alignment = StringAlignment.Far;
                // Read when the page is drawn, so each page shows the time it was rendered.
                DateTime now = DateTime.Now;
                string str = now.ToShortDateString() + " " + now.ToShortTimeString();
                g.DrawString(str, _footerFont, Brushes.Black,
                    new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);

                format.Alignment = StringAlignment.Center;
                g.DrawString(_page.ToString(), _footerFont, Brushes.Black,
                    new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);

                // The left footer uses the notebook filter's display string instead of the task
                // filter's.
                string strFilter = ToodleSyncManager.Username + " - " + _nbFilterView.FilterDisplayString;
                if (!String.IsNullOrEmpty(strFilter))
                {
                    format.Alignment = StringAlignment.Near;
                    g.DrawString(strFilter, _footerFont, Brushes.Black,
                        new RectangleF(printArea.Left, ty, printArea.Width, _footerHeight), format);
                }

            }

            // Tells the event handler whether another page is needed.
            return hasMorePages;
        }

        /// <summary>
        /// Each call makes three new Font objects and overwrites the fields, so every call must be
        /// matched by exactly one DisposeFonts. The print font comes from settings when its size is
        /// above zero and its family is not empty, and otherwise from the system default font. The
        /// header and footer fonts fall back to a bold copy of the print font in the same way.
        /// </summary>
        private void MakeFonts()
        {
            //Make the fonts

            if (App.Settings.PrintFontSize > 0 && !String.IsNullOrEmpty(App.Settings.PrintFontFamily))
                _printFont = new Font(App.Settings.PrintFontFamily, App.Settings.PrintFontSize,
                    App.Settings.PrintFontStyle1, GraphicsUnit.Point);
            else
                _printFont = new Font(SystemFonts.DefaultFont, FontStyle.Regular);

            // A size of zero or less, or an empty family name, falls back to a bold copy of the
            // print font.
            if (App.Settings.HeaderFontSize > 0 && !String.IsNullOrEmpty(App.Settings.HeaderFontFamily))
                _headerFont = new Font(App.Settings.HeaderFontFamily, App.Settings.HeaderFontSize,
                    App.Settings.HeaderFontStyle, GraphicsUnit.Point);
            else
                _headerFont = new Font(_printFont, FontStyle.Bold);

            // The footer font falls back in the same way as the header font.
            if (App.Settings.FooterFontSize > 0 && !String.IsNullOrEmpty(App.Settings.FooterFontFamily))
                _footerFont = new Font(App.Settings.FooterFontFamily, App.Settings.FooterFontSize,
                    App.Settings.FooterFontStyle, GraphicsUnit.Point);
            else
                _footerFont = new Font(_printFont, FontStyle.Bold);

            Trace.WriteLine("Made Fonts");
            Trace.WriteLine("Print font: " + _printFont.ToString());
        }

        /// <summary>
        /// Runs at the start of every grid print and every preview render.
        /// </summary>
        private void printDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            // Clears any earlier cancel, so QueryPageSettings lets the new job run.
            UserCancelled = false;

            //A preview renders, and its Print button prints, from the first page each time
            if (_preview) { _page = 1; _pageTopIndex = 0; }

            // These fonts are the ones drawn with on each page; printDocument_EndPrint disposes
            // them.
            MakeFonts();

            //Grab the indexes of selected rows
            List<int> indexes = new List<int>(_taskListView.SelectedRows.Count);
            // The selection is taken from whichever grid is shown; the list capacity is only a
            // starting size.
            foreach (DataGridViewRow row in App.Settings.ShowNotebook ? _notebookView.SelectedRows : _taskListView.SelectedRows)
                indexes.Add(row.Index);
            _printIndexes = indexes.ToArray();
            // SelectedRows need not be in row order, so sorting makes a selection print from top
            // to bottom.
            Array.Sort(_printIndexes);
        }

        

        /// <summary>
        /// Releases the fonts made in printDocument_BeginPrint.
        /// </summary>
        private void printDocument_EndPrint(object sender, PrintEventArgs e)
        {
            DisposeFonts();
        }

        /// <summary>
        /// Disposes all three fonts, so MakeFonts must have run first.
        /// </summary>
        private void DisposeFonts()
        {
            _printFont.Dispose();
            _headerFont.Dispose();
            _footerFont.Dispose();

            Trace.WriteLine("Disposed fonts");
        }

        /// <summary>
        /// Works out the printable rectangle for this page, draws one page into it and tells the
        /// framework whether another page follows.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;

            // Without a graphics object the page can't be drawn, so the job is cancelled.
            if (g == null)
            { e.Cancel = true; return;}
            // Uses the same unit setup as the rich document before any drawing.
            RichTextBoxDocument.SetPrintUnits(g, _printDocument.PrintController);

            Rectangle bounds = _printDocument.DefaultPageSettings.Bounds;
            Margins margins = _printDocument.DefaultPageSettings.Margins;
            // On Mono the bounds sit inside the margins, so the right and bottom margins are added
            // back at origin 0,0; Mono bounds of 100,100,650,900 with 100-unit margins become
            // 0,0,850,1100, so the code below gives the same area on both runtimes.
            if (Type.GetType("Mono.Runtime") != null) bounds = new Rectangle(0, 0, bounds.Right + margins.Right, bounds.Bottom + margins.Bottom);  //Mono's Bounds are inside the margins
            
            // Page bounds minus margins: an 850 by 1100 page with 100-unit margins gives
            // 100,100,650,900.
            Rectangle rect = new Rectangle(margins.Left,margins.Top,
                bounds.Width - margins.Left - margins.Right,
                bounds.Height - margins.Top - margins.Bottom);

            bool hasMorePages = PrintPage(g, rect);

            // Outside preview, printing stops at _maxPage even when rows remain; a preview always
            // runs to the last row.
            if (_preview == false && _page >= _maxPage) hasMorePages = false;

            e.HasMorePages = hasMorePages;

            //Update the progress
            _page++;
        }

        /// <summary>
        /// Returns the fixed count 1000, which Paginate returns when list view printing is off.
        /// </summary>
        private int CountDetailsPages()
        {
            return 1000;
        }

        /// <summary>
        /// One fixed scale for measuring and drawing, so rows per page and column widths match what
        /// is drawn.
        /// </summary>
        private float GetPrintScale()
        {
            return 0.75f;
        }

        /// <summary>
        /// Divides only the size by the scale and keeps the origin: 650 by 900 at 0.75 gives about
        /// 866.7 by 1200.
        /// </summary>
        private RectangleF ScaleRectangleF(RectangleF rect, float scale)
        {
            float x = rect.Left;
            float y = rect.Top;
            float width = rect.Width / scale;
            float height = rect.Height / scale;
            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// Computes the required size of the columns and lists
        /// Returns the total number of pages to print
        /// </summary>
        /// <returns></returns>
        private int Paginate()
        {
            // Outside list view printing, no measuring is done and the layout fields keep their
            // earlier values.
            if (App.Settings.PrintListView == false) return CountDetailsPages();

            // On Mono a 1 by 1 bitmap's graphics is used for measuring; elsewhere the printer's
            // own measurement graphics is used, so text sizes match the target device.
            using (Graphics g = Type.GetType("Mono.Runtime") != null ? Graphics.FromImage(new Bitmap(1, 1)) : _printDocument.PrinterSettings.CreateMeasurementGraphics())
            {
                //Need a rect for detail text area
                Rectangle bounds = _printDocument.DefaultPageSettings.Bounds;
                
                //Account for decreased size for printing
                Margins margins = _printDocument.DefaultPageSettings.Margins;
                // Same Mono adjustment as in the page handler, so both compute the same printable
                // area.
                if (Type.GetType("Mono.Runtime") != null) bounds = new Rectangle(0, 0, bounds.Right + margins.Right, bounds.Bottom + margins.Bottom);  //Mono's Bounds are inside the margins

                // Measuring under the same 0.75 transform as drawing keeps the row counts in step
                // with the drawn rows.
                _printScale = GetPrintScale();
                g.ScaleTransform(_printScale, _printScale);

                RectangleF rect = new RectangleF(margins.Left, margins.Top, bounds.Width - margins.Left
                    - margins.Right, bounds.Height - margins.Top - margins.Bottom);

                // The scaled area is what the rows and column widths must fill.
                rect = ScaleRectangleF(rect, _printScale);

                //Make the fonts - they're not made until printing is ready
                MakeFonts();

                //Get the height of the footer
                SizeF ss = g.MeasureString("XXX", _footerFont, (int)rect.Width);
                // Measured at the area's width with the footer font.
                _footerFontHeight = ss.Height;
                // The footer takes its font height plus one Padding.
                _footerHeight = _footerFontHeight + Padding;

                // The footer is reserved at the bottom, cut to whole units.
                rect.Height -= (int)_footerHeight;
                
                //Get the height of the header line
                ss = g.MeasureString("XXX", _headerFont);
                // Header height is measured on "XXX" in the header font.
                _headerFontHeight = ss.Height;
                // An 18-unit header font gives 18 + 4 + 1 = 23.
                _headerHeight = _headerFontHeight + Padding * 2 + 1;

                //Page top should start after the header
                rect.Y += _headerHeight;

                //Reduce the height of the area by the header height
                rect.Height -= _headerHeight;

                //Get the height of one line of text given the print font
                ss = g.MeasureString("X", _printFont);
                // The height of one line in the print font sets the row height.
                _printFontHeight = ss.Height;
                // A 15-unit print font gives 15 + 4 + 1 = 20 per row.
                _lineHeight = _printFontHeight + Padding * 2 + 1;

                //Make sure the header height is the max of big labels
                if (_headerHeight < _lineHeight) _headerHeight = _lineHeight;

                //Compute the number of lines that fit on a page
                _linesOnPage = (int)(rect.Height / _lineHeight);

                //Compute the number of pages
                int numRows = _printDocument.PrinterSettings.PrintRange == PrintRange.Selection ?
                            _printIndexes.Length : App.Settings.ShowNotebook ? App.Notes.Count : App.Tasks.Count;
                
                // Rounds up: 95 rows at 40 per page gives 2, and since 80 is less than 95 it
                // becomes 3; zero rows gives zero pages.
                int pages = numRows / _linesOnPage;
                if (pages * _linesOnPage < numRows) ++pages;

                //We need to speed-up the measuring of image widths so we'll grab it using a quicker method
                //all the images probably have the same size, but we can't be sure. However, we'll assume
                //that any image-text can be scaled proportionally to print onto the page
                //also, the images are perfect squares

                //compute the x-zoom scale factor so the text fits perfectly

                //We need to compute the image zoom scale factor
                _imageZoom = _printFontHeight / 16; //this font is too big, so zoom
                // 16 times (font height / 16) equals the font height, so icons start as one text
                // line tall.
                _zoomedImageWidth = 16 * _imageZoom;

                //Get the unzoomed width of all the image columns
                float reqImageWidth = MeasureImageColumns();

                //Get the unzoomed width of all the text columns
                float reqTextWidth = MeasureTextColumns();

                //Compute the total width of all the visible columns and the page width
                int visibleCols = CountVisibleColumns() - 1;
                if (visibleCols < 0) visibleCols = 0;  //No visible columns

                // Called with the same value twice, so the ratio is 1: image columns keep their
                // print font height width, and the result is their total, e.g. 2 visible icons at
                // 20 give 40.
                _zoomedImageWidth = ZoomImageWidths(reqImageWidth, reqImageWidth);

                // Text columns get the width that is left: at 866.7 units with 5 visible columns,
                // 4 gaps of 5 and 40 of icons leave 806.7, so weights summing to 200 scale by
                // about 4.03.
                float zoomedTextWidth = ZoomTextWidths(reqTextWidth, 
                    rect.Width - ((visibleCols) * GapWidth) - _zoomedImageWidth);

                // Icons, text and gaps add up to the frame width used by both page drawers.
                _totalPrintWidth = _zoomedImageWidth + zoomedTextWidth + (visibleCols) * GapWidth;

                // The fonts used for measuring are freed here; BeginPrint makes new ones from the
                // same settings before drawing.
                DisposeFonts();
                return pages;
            }
        }

        /// <summary>
        /// Counts the visible entries in the active grid's array; Paginate subtracts one to get the
        /// number of gaps.
        /// </summary>
        private int CountVisibleColumns()
        {
            int count = 0;
            // The grid shown decides which array is counted, as in the zoom methods.
            ColumnData[] data = App.Settings.ShowNotebook ? _nbColumnData : _columnData;
            for (int i = 0; i < data.Length; ++i) if (data[i].isVisible) ++count;
            return count;
        }

        /// <summary>
        /// Prints through the print dialog: the grid path paginates first and sets the page range,
        /// and the detail path first fills the print box with the selected items.
        /// </summary>
        public void PrintCommand()
        {
            // Turning preview off makes BeginPrint keep the start page set below and makes
            // _maxPage apply.
            _preview = false;

            // The saved orientation is applied before measuring, so the page count matches it.
            _printDocument.DefaultPageSettings.Landscape = App.Settings.Landscape;

            if (App.Settings.PrintListView)
            {
                _printDialog.Document = _printDocument;
                // The range starts at all pages on each run.
                _printDialog.PrinterSettings.PrintRange = PrintRange.AllPages;
                // Paginate runs before the dialog so the dialog can offer the real page range.
                _totalPages = Paginate();
                // Pages 1 to _totalPages are offered, and the dialog starts with all of them.
                _printDialog.AllowSomePages = true;
                _printDocument.PrinterSettings.MinimumPage = 1;
                _printDocument.PrinterSettings.MaximumPage = _totalPages;
                _printDocument.PrinterSettings.FromPage = 1;
                _printDocument.PrinterSettings.ToPage = _totalPages;
                _printDialog.AllowSelection = true;


                // Printing only starts if the dialog is accepted.
                if (_printDialog.ShowDialog() == DialogResult.OK)
                {
                    // The dialog may have changed the orientation, so it is saved back to
                    // settings.
                    App.Settings.Landscape = _printDocument.DefaultPageSettings.Landscape;

                    // For a page range the first row is worked out from the start page: FromPage 3
                    // with 40 rows per page starts at row 80 and stops after ToPage.
                    if (_printDialog.PrinterSettings.PrintRange == PrintRange.SomePages)
                    {
                        _page = _printDocument.PrinterSettings.FromPage;
                        _maxPage = _printDocument.PrinterSettings.ToPage;
                        _pageTopIndex = (_page - 1) * _linesOnPage;
                    }
                    else
                    {
                        // All pages and Selection both start at row 0; for Selection the page
                        // drawer reads rows through _printIndexes.
                        _page = 1;
                        _pageTopIndex = 0;
                        _maxPage = _totalPages;
                    }
                    // The job name combines the list kind with the current date and time.
                    _printDocument.DocumentName = (App.Settings.ShowNotebook ? @"EldeTec Note List " : @"EldeTec Task List ") + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();

                    try
                    {
                        // Raises BeginPrint, then PrintPage once per page, then EndPrint.
                        _printDocument.Print();
                    }
                    catch (Win32Exception w32)
                    {
                        // A Win32Exception from the print job is shown to the user in a message
                        // box.
                        MessageForm.Show(w32.Message,"EldeTec",MessageBoxButtons.OK,MessageBoxIcon.None, false);
                    }
                    catch (NullReferenceException) { }
                }
            }
            else
            {

                //Create the rich text document to print
                if (App.Settings.ShowNotebook) PrintNoteToPrintBox();
                else PrintToPrintBox();

                // The saved orientation is applied to the rich document before the dialog opens.
                _richDocument.DefaultPageSettings.Landscape = App.Settings.Landscape;
                _printDialog.Document = _richDocument;
                _printDialog.AllowSomePages = false;
                // The detail path starts with the range set to the current selection.
                _printDialog.PrinterSettings.PrintRange = PrintRange.Selection;
                _printDialog.AllowSelection = true;

                // Printing only starts if the dialog is accepted.
                if (_printDialog.ShowDialog() == DialogResult.OK)
                {
                    // The dialog may have changed the orientation, so it is saved back to
                    // settings.
                    App.Settings.Landscape = _richDocument.DefaultPageSettings.Landscape;

                    if (_printDialog.PrinterSettings.PrintRange == PrintRange.SomePages)
                    {
                        _page = _printDocument.PrinterSettings.FromPage;
                        _maxPage = _printDocument.PrinterSettings.ToPage;
                        _pageTopIndex = (_page - 1) * _linesOnPage;
                    }
                    else
                    {
                        _page = 1;
                        _pageTopIndex = 0;
                        _maxPage = _totalPages;
                    }
                    // The job name combines the item kind with the current date and time.
                    _richDocument.DocumentName = (App.Settings.ShowNotebook ? @"EldeTec Note" : @"EldeTec Task ") + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString();
                    try
                    {
                        // Prints whatever PrintToPrintBox or PrintNoteToPrintBox just wrote into
                        // the box.
                        _richDocument.Print();
                    }
                    catch (Win32Exception w32)
                    {
                        // A Win32Exception from the print job is shown to the user in a message
                        // box.
                        MessageForm.Show(w32.Message,"EldeTec", MessageBoxButtons.OK, MessageBoxIcon.None, false);
                    }
                    catch (NullReferenceException) { }

                }

            }
        }

        
        /// <summary>
        /// Opens the page setup dialog with the saved orientation, mode and fonts. When it is
        /// accepted, the chosen fonts are saved as family, size in points and style, along with
        /// orientation and mode; the next MakeFonts then rebuilds fonts from these settings.
        /// </summary>
        public void PageSetupCommand()
        {
            using (PageSetupDlg psd = new PageSetupDlg(_taskListView,_notebookView))
            {
                psd.Landscape = App.Settings.Landscape;
                psd.PrintListView = App.Settings.PrintListView;

                // The fonts from the saved settings are made so the dialog can show them.
                MakeFonts();
                psd.TaskFont = _printFont;
                psd.HeaderFont = _headerFont;
                psd.FooterFont = _footerFont;

                if (psd.ShowDialog() == DialogResult.OK)
                {
                    // On OK the fields now hold the dialog's fonts, and those are the ones
                    // DisposeFonts frees below.
                    _printFont = psd.TaskFont;
                    _headerFont = psd.HeaderFont;
                    _footerFont = psd.FooterFont;

                    //Save the fonts
                    App.Settings.PrintFontFamily = _printFont.FontFamily.Name;
                    // Sizes are saved in points because MakeFonts rebuilds fonts with
                    // GraphicsUnit.Point.
                    App.Settings.PrintFontSize = _printFont.SizeInPoints;
                    App.Settings.PrintFontStyle1 = _printFont.Style;

                    App.Settings.HeaderFontFamily = _headerFont.FontFamily.Name;
                    App.Settings.HeaderFontSize = _headerFont.SizeInPoints;
                    App.Settings.HeaderFontStyle = _headerFont.Style;

                    App.Settings.FooterFontFamily = _footerFont.FontFamily.Name;
                    App.Settings.FooterFontSize = _footerFont.SizeInPoints;
                    App.Settings.FooterFontStyle = _footerFont.Style;

                    App.Settings.Landscape = psd.Landscape;
                    App.Settings.PrintListView = psd.PrintListView;
                    
                    // Saved at once, so later print and preview runs use the new fonts and layout.
                    App.Settings.Save();
                }
                
                // Frees whichever fonts the fields hold, whether the dialog was accepted or not.
                DisposeFonts();
            }

        }

        /// <summary>
        /// Shows a preview of the grid or of the detail pages, matching what PrintCommand would
        /// print.
        /// </summary>
        public void PrintPreviewCommand()
        {
            // In preview BeginPrint restarts at page one on every render, and _maxPage is ignored.
            _preview = true;

            try
            {
                // The grid path paginates and shows the PrintDocument; the detail path fills the
                // print box and shows the rich document.
                if (App.Settings.PrintListView)
                {
                    //Needed to update the zoom level
                    _printDocument.DefaultPageSettings.Landscape = App.Settings.Landscape;

                    // The grid document is given to the print dialog too, so a later print from
                    // the preview uses the same document.
                    _printDialog.Document = _printDocument;

                    // Pagination has to run before the preview renders any page.
                    _totalPages = Paginate();

                    _printDialog.AllowSomePages = true;
                    _printDocument.PrinterSettings.MinimumPage = 1;
                    _printDocument.PrinterSettings.MaximumPage = _totalPages;
                    _printDocument.PrinterSettings.FromPage = 1;
                    _printDocument.PrinterSettings.ToPage = _totalPages;
                    _printDialog.PrinterSettings.PrintRange = PrintRange.AllPages;

                    // The starting row and page are reset before the first render.
                    _pageTopIndex = 0;
                    _page = 1;

                    try
                    {
                        // The dialog is disposed by the using block once it closes.
                        using (_printPreviewDialog = new CoolPrintPreview.CoolPrintPreviewDialog(_parent))
                        {
                        // Loads the preview window icon from the main form's resources.
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
                        this._printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
                        this._printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
                        this._printPreviewDialog.Document = this._printDocument;
                        this._printPreviewDialog.Enabled = true;
                        this._printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));

                            // Rendering the preview raises BeginPrint, PrintPage and EndPrint on
                            // the grid document.
                            _printPreviewDialog.ShowDialog();
                        }
                    }
                    catch (NullReferenceException) { }
                    catch (Exception exc)
                    {
                       // Any other error is shown to the user.
                       MessageForm.Show(exc.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.None, false); 
                    }
                }
                else //not print list view
                {
                    // The box is rebuilt from the current selection before previewing.
                    if(App.Settings.ShowNotebook) PrintNoteToPrintBox();
                    else PrintToPrintBox();

                    // The dialog is disposed by the using block once it closes.
                    using (_printPreviewDialog = new CoolPrintPreview.CoolPrintPreviewDialog(_parent))
                        {
                            _printPreviewDialog.Document = _richDocument;
                            _printPreviewDialog.ShowDialog();
                        }
                }
            }
            catch(InvalidPrinterException ipe)
            {
                // InvalidPrinterException, raised for example when no valid printer is set up,
                // ends the preview with a message.
                MessageForm.Show("Print Preview can not be shown because of a problem: " + ipe.Message,
                    "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.None, false);
            }
        }

        /// <summary>
        /// Writes one detail section per selected task into the print box, with a page break
        /// between sections. Labels are marked with &lt;i&gt; tags and each section is passed to
        /// AddHTML. Fields that are empty or not set are left out, except Title and Priority. Rows
        /// follow SelectedRows order, which is not sorted here.
        /// </summary>
        private void PrintToPrintBox()
        {
            // Used so the page break goes before every section except the first.
            bool afterFirstRow = false;            //Need to know if it's the first row

            //Clear the print box and start writing to it
            _printBox.Clear();

            //Set the font of the print text control (a copy: Mono's box still uses it after DisposeFonts)
            MakeFonts();
            // The box gets its own font copy, so DisposeFonts at the end doesn't affect it.
            _printBox.Font = new Font(_printFont, _printFont.Style);

            // No selected rows leaves the box empty.
            foreach (DataGridViewRow row in _taskListView.SelectedRows)
            {
                // The grid row index is used directly as the index into App.Tasks.
                Task task = App.Tasks[row.Index];

                if (afterFirstRow)//Add a new page
                {
                    // Inserting the break at the selection, which was set to the end of the text,
                    // starts the next section on a new page.
                    _printBox.SelectedText = RichTextBoxDocument.PageBreak;     //Force a new page
                    _printBox.SelectionLength = 0;
                }
                else afterFirstRow = true;

                //Write the contents of the task

                StringBuilder sb = new StringBuilder();
                // Each section starts with a blank line, then the title.
                sb.AppendLine();
                sb.Append(@"<i> Task:  </i>");
                sb.AppendLine(task.Title);

                // Only completed tasks get this line, so it always reads "Yes".
                if (task.IsComplete)
                {
                    sb.Append(@"<i> Completed:  </i>");
                    sb.AppendLine(task.IsComplete ? "Yes" : "No");
                }
                if (task.Star)
                {
                    sb.Append(@"<i> Starred:  </i>");
                    sb.AppendLine(task.Star ? "Yes" : "No");
                }
                // Projects are labelled "Project" or "Folder" depending on the UseProjects
                // setting.
                if (!task.Project.IsNull)
                {

                    if (App.Settings.UseProjects) sb.Append(@"<i> Project:  </i>");
                    else sb.Append(@"<i> Folder:  </i>");

                    sb.AppendLine(task.Project.Title);
                }

                if (!task.Context.IsNull)
                {
                    sb.Append(@"<i> Context:  </i>");
                    sb.AppendLine(task.Context.Title);
                }

                if (!task.Goal.IsNull)
                {
                    sb.Append(@"<i> Goal:  </i>");
                    sb.AppendLine(task.Goal.Title);
                }

                // The check is on Tag, but TagString is what gets printed.
                if (!String.IsNullOrEmpty(task.Tag))
                {
                    sb.Append(@"<i> Tags:  </i>");
                    sb.AppendLine(task.TagString);
                }

                // Only set start dates are printed, and the time is added only when StartTime is
                // not zero.
                if (task.Start != DateTime.MinValue)
                {
                    sb.Append(@"<i> Start:  </i>");
                    if (task.Start == DateTime.MinValue) sb.AppendLine("None");
                    else
                    {
                        sb.Append(task.Start.ToShortDateString());
                        if (task.StartTime != TimeSpan.Zero) sb.Append(" " + task.Start.ToShortTimeString());
                        sb.AppendLine();
                    }
                }
                // Due dates follow the same rule as start dates, using DueTime.
                if (task.Due != DateTime.MinValue)
                {
                    sb.Append(@"<i> Due:  </i>");
                    if (task.Due == DateTime.MinValue) sb.AppendLine("None");
                    else
                    {
                        sb.Append(task.Due.ToShortDateString());
                        if (task.DueTime != TimeSpan.Zero) sb.Append(" " + task.Due.ToShortTimeString());
                        sb.AppendLine();
                    }
                }

                // The reminder text comes from ReminderType's type converter, as in the grid.
                if (task.Reminder != ReminderType.NotSet)
                {
                    sb.Append(@"<i> Reminder:  </i>");
                    string str = (string)TypeDescriptor.GetConverter(task.Reminder).ConvertTo(task.Reminder,typeof(string));
                    sb.AppendLine(str);
                }
                // Shows "None" when RepeatType is None, and otherwise "Regenerate" or "Repeat"
                // followed by the frequency.
                if (task.Frequency != FrequencyType.NotSet)
                {
                    sb.Append(@"<i> Repeat:  </i>");
                    if (task.RepeatType == RepeatType.None) sb.AppendLine("None");
                    else sb.AppendLine((task.Regenerate ? "Regenerate " : "Repeat ") + task.Frequency.ToString());
                }
                // Priority is printed for every task.
                sb.Append(@"<i> Priority:  </i>");
                sb.AppendLine(task.Priority.ToString());
                // The status uses the type converter and is skipped when it is NotSet.
                if (task.Status != StatusType.NotSet)
                {
                    sb.Append(@"<i> Status:  </i>");
                    sb.AppendLine((string)TypeDescriptor.GetConverter(task.Status).ConvertTo(task.Status,typeof(string)));
                }
                // Only known dates are printed.
                if (task.Added != DateTime.MinValue)
                {
                    sb.Append(@"<i> Added:  </i>");
                    sb.AppendLine(task.Added == DateTime.MinValue ? "Unknown" : task.Added.ToShortDateString());
                }
                // Modified shows both date and time.
                if (task.Modified != DateTime.MinValue)
                {
                    sb.Append(@"<i> Modified:  </i>");
                    sb.AppendLine(task.Modified == DateTime.MinValue ? "None" : task.Modified.ToShortDateString()
                        + " " + task.Modified.ToShortTimeString());
                }
                // The completion date prints as "Unknown" when it is not recorded.
                if (task.IsComplete)
                {
                    sb.Append(@"<i> Completed:  </i>");
                    sb.AppendLine(task.Completed == DateTime.MinValue ? "Unknown" : task.Completed.ToShortDateString());
                }

                // A note that exists but is empty prints "None"; otherwise two blank lines are
                // followed by the note text.
                if (task.HasNote)
                {
                    sb.Append(@"<i> Note:  </i>");
                    if (String.IsNullOrEmpty(task.Note)) sb.AppendLine("None");
                    else
                    {
                        sb.AppendLine();
                        sb.AppendLine();
                        sb.AppendLine(task.Note);
                    }
                }

                //Get a text version of the string 
                _printBox.AddHTML(sb.ToString());

                //Select the last place to end the next paragraph
                _printBox.SelectionStart = _printBox.TextLength;
                // Collapses the selection at the end of the text so the next page break is added
                // after this section.
                _printBox.SelectionLength = 0;

            } //end row

            // Frees the fonts made at the start; the box keeps its own copy.
            DisposeFonts();

        } //end printbox

        /// <summary>
        /// Writes one detail section per selected note into the print box, with a page break
        /// between sections, following the same pattern as PrintToPrintBox: title, project or
        /// folder, known added and modified dates, then the text.
        /// </summary>
        private void PrintNoteToPrintBox()
        {
            // Used so the page break goes before every section except the first.
            bool afterFirstRow = false;            //Need to know if it's the first row

            //Clear the print box and start writing to it
            _printBox.Clear();

            //Set the font of the print text control (a copy: Mono's box still uses it after DisposeFonts)
            MakeFonts();
            // The box gets its own font copy, so DisposeFonts at the end doesn't affect it.
            _printBox.Font = new Font(_printFont, _printFont.Style);

            foreach (DataGridViewRow row in _notebookView.SelectedRows)
            {
                // The notebook grid's row index is used directly as the index into App.Notes.
                Note note = App.Notes[row.Index];

                if (afterFirstRow)//Add a new page
                {
                    // Each note after the first starts on a new page.
                    _printBox.SelectedText = RichTextBoxDocument.PageBreak;     //Force a new page
                    _printBox.SelectionLength = 0;
                }
                else afterFirstRow = true;

                //Write the contents of the note

                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                sb.Append(@"<i> Note:  </i>");
                sb.AppendLine(note.Title);

                // Projects are labelled "Project" or "Folder" depending on the UseProjects
                // setting.
                if (!note.Project.IsNull)
                {

                    if (App.Settings.UseProjects) sb.Append(@"<i> Project:  </i>");
                    else sb.Append(@"<i> Folder:  </i>");

                    sb.AppendLine(note.Project.Title);
                }
                // Only known dates are printed; Modified also shows the time.
                if (note.Added != DateTime.MinValue)
                {
                    sb.Append(@"<i> Added:  </i>");
                    sb.AppendLine(note.Added == DateTime.MinValue ? "Unknown" : note.Added.ToShortDateString());
                }
                if (note.Modified != DateTime.MinValue)
                {
                    sb.Append(@"<i> Modified:  </i>");
                    sb.AppendLine(note.Modified == DateTime.MinValue ? "None" : note.Modified.ToShortDateString()
                        + " " + note.Modified.ToShortTimeString());
                }

                // The text line is always printed, as "Empty" when there is no text.
                sb.Append(@"<i> Text:  </i>");
                if (String.IsNullOrEmpty(note.Text)) sb.AppendLine("Empty");
                else
                {
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine(note.Text);
                }


                //Get a text version of the string 
                _printBox.AddHTML(sb.ToString());

                //Select the last place to end the next paragraph
                _printBox.SelectionStart = _printBox.TextLength;
                // Collapses the selection at the end of the text so the next page break is added
                // after this section.
                _printBox.SelectionLength = 0;

            } //end row

            // Frees the fonts made at the start; the box keeps its own copy.
            DisposeFonts();

        }

        /// <summary>
        /// Fills the image-column entries of the shown grid's array, placing each at its
        /// DisplayIndex, with visibility read from settings by column index and width set to the
        /// print font height. Returns the total width of the visible ones, e.g. 3 visible at 15
        /// gives 45. It must run after Paginate has measured _printFontHeight.
        /// </summary>
        private float MeasureImageColumns()
        {
            int numImageCols = 0;
            float fixedWidth = 0;

            DataGridView dgv;

            if (App.Settings.ShowNotebook)
            {
                dgv = _notebookView;

                for (int i = 0; i < dgv.Columns.Count; ++i)
                {
                    DataGridViewColumn col = dgv.Columns[i];

                    // Checkbox columns count as image columns and are printed as icons.
                    if (col is DataGridViewImageColumn || col is DataGridViewCheckBoxColumn)
                    {
                        ++numImageCols;
                        int displayIndex = col.DisplayIndex;

                        ColumnData data = new ColumnData();

                        // Visibility for printing comes from the notebook settings array, indexed
                        // by the column's own index.
                        data.isVisible = App.Settings.NoteColumnPrintVisibilities[i];
                        data.displayIndex = displayIndex;
                        data.columnIndex = i;
                        data.displayWidth = _printFontHeight;

                        if (data.isVisible) fixedWidth += data.displayWidth;

                        data.isImage = true;

                        // Stored by display position, so the drawing loops follow the on-screen
                        // order.
                        _nbColumnData[displayIndex] = data;
                    }
                }
            }
            else //not showing notebook
            {
                dgv = _taskListView;

                for (int i = 0; i < dgv.Columns.Count; ++i)
                {
                    DataGridViewColumn col = dgv.Columns[i];

                    if (col is DataGridViewImageColumn || col is DataGridViewCheckBoxColumn)
                    {
                        ++numImageCols;
                        int displayIndex = col.DisplayIndex;

                        ColumnData data = new ColumnData();

                        // Visibility for printing comes from the task settings array, indexed by
                        // the column's own index.
                        data.isVisible = App.Settings.ColumnPrintVisibilities[i];
                        data.displayIndex = displayIndex;
                        data.columnIndex = i;
                        data.displayWidth = _printFontHeight;

                        if (data.isVisible) fixedWidth += data.displayWidth;

                        data.isImage = true;

                        // Stored by display position, so the drawing loops follow the on-screen
                        // order.
                        _columnData[displayIndex] = data;
                    }
                }
            }

            // Only visible image columns add to the width that Paginate reserves.
            return fixedWidth;
        }

        /// <summary>
        /// Fills the text-column entries of the shown grid's array by display position and returns
        /// the sum of the visible columns' fill weights; hidden columns get weight zero. The
        /// weights are relative shares that ZoomTextWidths later turns into widths.
        /// </summary>
        private float MeasureTextColumns()
        {
            float requiredTextWidth = 0;

            DataGridView dgv;

            if (App.Settings.ShowNotebook)
            {
                dgv = _notebookView;

                for (int i = 0; i < dgv.Columns.Count; ++i)
                {
                    DataGridViewColumn col = dgv.Columns[i];

                    if (col is DataGridViewImageColumn == false && col is DataGridViewCheckBoxColumn == false)
                    {
                        int displayIndex = col.DisplayIndex;
                        ColumnData data = new ColumnData();

                        data.isVisible = App.Settings.NoteColumnPrintVisibilities[i];
                        data.displayIndex = displayIndex;
                        data.columnIndex = i;
                        // A visible column's weight comes from the notebook fill-weight settings.
                        data.displayWidth = data.isVisible ? App.Settings.NoteColumnFillWeights[i] : 0;

                        if (data.isVisible) requiredTextWidth += data.displayWidth;

                        // The entry is stored first, then isImage is set on the stored copy in the
                        // array.
                        _nbColumnData[displayIndex] = data;
                        _nbColumnData[displayIndex].isImage = false;
                    }
                }

                return requiredTextWidth;
            }

            dgv = _taskListView;

            for (int i = 0; i < dgv.Columns.Count; ++i)
            {
                DataGridViewColumn col = dgv.Columns[i];

                if (col is DataGridViewImageColumn == false && col is DataGridViewCheckBoxColumn == false)
                {
                    int displayIndex = col.DisplayIndex;
                    ColumnData data = new ColumnData();

                    data.isVisible = App.Settings.ColumnPrintVisibilities[i];
                    data.displayIndex = displayIndex;
                    data.columnIndex = i;
                    // A visible column's weight comes from the task fill-weight settings.
                    data.displayWidth = data.isVisible ? App.Settings.ColumnFillWeights[i] : 0;

                    if (data.isVisible) requiredTextWidth += data.displayWidth;

                    // Stored by display position, so the drawing loops follow the on-screen order.
                    _columnData[displayIndex] = data;
                    _columnData[displayIndex].isImage = false;
    
                }
            }

            // The weight total is the divisor in ZoomTextWidths.
            return requiredTextWidth;
        }

        /// <summary>
        /// Scales each visible text column's weight by available / required and returns the sum;
        /// weights 100, 60 and 40 with 806.7 available give about 403.3, 242 and 161.3. Writes go
        /// through data[i] because d is a copy of the struct, and changing d would leave the array
        /// untouched.
        /// </summary>
        private float ZoomTextWidths(float requiredWidth, float availableWidth)
        {
            float z = availableWidth / requiredWidth;

            float totalWidth = 0;

            //Go through the columns
            ColumnData[] data = App.Settings.ShowNotebook ? _nbColumnData : _columnData;

            for (int i = 0; i < data.Length; ++i)
            {
                ColumnData d = data[i];
                
                // Hidden columns and image columns keep their earlier printWidth.
                if (d.isVisible == false || d.isImage) continue;

                data[i].printWidth = data[i].displayWidth * z;
                totalWidth += data[i].printWidth;

            }

            Trace.WriteLine("Zoomed Text widths = " + totalWidth);
            return totalWidth;

        }

        /// <summary>
        /// Scales each visible image column's width by available / required and returns the total;
        /// with equal arguments, as Paginate passes, every width is unchanged. With no visible
        /// image columns the ratio is never applied and the total is 0.
        /// </summary>
        private float ZoomImageWidths(float requiredWidth, float availableWidth)
        {
            float z = availableWidth / requiredWidth;

            float totalWidth = 0;

            //Go through the columns
            ColumnData[] data = App.Settings.ShowNotebook ? _nbColumnData : _columnData;
            
            for (int i = 0; i < data.Length; ++i)
            {
                ColumnData d = data[i];

                // Hidden columns and text columns keep their earlier printWidth.
                if (d.isVisible == false || !d.isImage) continue;

                data[i].printWidth = data[i].displayWidth * z;
                totalWidth += data[i].printWidth;

            }

            Trace.WriteLine("Zoomed Image widths = " + totalWidth);
            return totalWidth;

        }

    }
}
