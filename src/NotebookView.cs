/*
 * A DataGridView subclass that shows the notes in App.Notes, one per row, and treats a row index
 * as the index into App.Notes when it maps rows to notes. Column order, visibility, fill weights
 * and sort state are read from App.Settings on Initialise and written back when the user reorders,
 * resizes, hides or sorts columns. The shared ignoreEvents flag is raised around programmatic
 * layout changes so that the overrides do not save them as user choices. Initialise must run once
 * the columns exist, ContextMenuStrip is assigned and the control sits on a form. Left-dragging
 * the icon column moves the selected notes as a List<Note>, and the grid paints its own icon and
 * header cells.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using EldeTec.Sync;
using System.Drawing;

namespace EldeTec
{
	public class NotebookView : DataGridView
	{
		/// <summary>
		/// Reusable data source for the project combo column; SetProjectCombo clears and refills it
		/// rather than replacing it.
		/// </summary>
		ProjectList projectValues;
		/// <summary>
		/// While true, the width and display-index overrides do not persist changes to
		/// App.Settings, so layout set from code is not recorded as a user choice.
		/// </summary>
		private bool ignoreEvents = true;
		/// <summary>
		/// Position i holds the column index shown at display position i by default;
		/// SuggestDisplayIndex and the header menu both read it.
		/// </summary>
		public readonly int[] DefaultColumnOrder = new int[] {0,1,2,3,4};
		/// <summary>
		/// Row where the last mouse press in a data row landed; drag-over and drop ignore this row,
		/// so dropping onto the origin row is not a move.
		/// </summary>
		private int mouseDownIndex = -1;
		/// <summary>
		/// The hover pair holds the row under the pointer during a drag and the one before it, so
		/// both icon cells can be repainted when the pointer moves; -1 means none.
		/// </summary>
		private int lastHoverIndex = -1;
		private int hoverIndex = -1;

		ContextMenuStrip headerContextMenu;
		/// <summary>
		/// Column that shows the sort arrow when the grid's own SortedColumn is null, set when
		/// sorting goes through the Notebook data source.
		/// </summary>
		DataGridViewColumn sortedImageColumn;
		/// <summary>
		/// Icon column width is iconSize + 4, derived from the font height in SetIconSize.
		/// </summary>
		int iconSize;

		public ImageList HeaderImages { get; set; }

		public Note CurrentNote
		{
			get
			{
				// Row index is used directly as the App.Notes index, so rows must stay in the same
				// order as App.Notes; an out-of-range row yields null rather than throwing.
				if (this.CurrentRow == null)
					return null;

                if (CurrentRow.Index >= 0 && CurrentRow.Index < App.Notes.Count)
                {
                    return App.Notes[CurrentRow.Index];
                }
                return null;
			}
			set
			{
				if (value == null)
					return;

                // Selecting a note means moving the current cell to its row; the first visible
                // cell is used because a hidden cell cannot become current.
                int i = App.Notes.IndexOf(value);
				if (i >= 0 && i < Rows.Count)
				{
					for (int j = 0; j < Columns.Count; ++j)
					{
						DataGridViewCell cell = Rows[i].Cells[j];
						if (cell.Visible)
						{
							this.CurrentCell = cell;
							break;
						}
					}
				}
			}
		}

		public int CurrentNoteIndex
		{
			get 
			{
				// -2 signals no current row, distinct from the -1 that DataGridView uses for
				// header rows.
				if (this.CurrentRow == null)
					return -2;

                return CurrentRow.Index;
			}
		}

		public int[] SelectedNoteIndexes
		{
			get
			{
                DataGridViewSelectedRowCollection selrows = this.SelectedRows;
                if (selrows == null || selrows.Count == 0)
					return null;

                int[] selindexes = new int[selrows.Count];
                for (int i = 0; i < selrows.Count; ++i)
					selindexes[i] = selrows[i].Index;

				return selindexes;
			}
		}

		public void SelectNone()
		{
			if (SelectedRows != null && SelectedRows.Count > 0)
			{
				// Clearing Selected removes a row from SelectedRows, so walking backwards keeps
				// the remaining indexes valid while the collection shrinks.
				for (int i = SelectedRows.Count - 1; i >= 0; --i)
					SelectedRows[i].Selected = false;			
			}
		}

		public Note[] SelectedNotes
		{
			get
			{
                DataGridViewSelectedRowCollection selrows = this.SelectedRows;
                if (selrows == null || selrows.Count == 0)
                    return null;

                if (App.Notes == null || App.Notes.Count == 0)
					return null;

                Note[] selnotes = new Note[selrows.Count];
                for (int i = 0; i < selrows.Count; ++i)
                {
                    int selectedNoteIndex = selrows[i].Index;
                    // If any selected row has no matching note, the whole result is null rather
                    // than a partial array.
                    if (selectedNoteIndex < 0 || selectedNoteIndex >= App.Notes.Count)
                        return null;

                    selnotes[i] = App.Notes[selectedNoteIndex];
                }

				return selnotes;
			}
			set
			{
				foreach (DataGridViewRow row in this.SelectedRows)
					row.Selected = false;				
				if (value != null)
				{
					foreach (Note n in value)
					{
                        // Notes not found in App.Notes, or beyond the current row count, are
                        // skipped without error.
                        int index = App.Notes.IndexOf(n);
						if (index >= 0 && index < Rows.Count)
							Rows[index].Selected = true;
					}
				}
			}
		}

		public void SelectNote(Note t)
		{
			this.SelectNone();

            // Clears the existing selection first, so exactly this note's row ends up selected
            // when it is found.
            int index = App.Notes.IndexOf(t);
			if (index >= 0)
				Rows[index].Selected = true;
		}

		public bool IsCellEditing { get; set; }

		#region Public methods

		public NotebookView()
		{
			projectValues = new ProjectList();

            headerContextMenu = new ContextMenuStrip();
		}

        void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Matches the row menu to the grid font and the app icon size each time it opens, so
            // later font or icon-size changes are picked up.
            this.ContextMenuStrip.Font = this.Font;
            this.ContextMenuStrip.ImageScalingSize = App.IconSize;
        }

        public void Initialise()
        {
            // Order matters: the project combo and sort must exist before the columns are laid
            // out, and SetIconSize must run before SetColumnLayout, which sizes the icon column
            // from iconSize.
            this.DoubleBuffered = true;
            SuspendLayout();

            SetProjectCombo(App.Projects);
            ApplySortSettings();

            headerContextMenu.Opening += new CancelEventHandler(HeaderContextMenu_Opening);
            headerContextMenu.ItemClicked += new ToolStripItemClickedEventHandler(headerContextMenu_ItemClicked);
            App.Projects.ListChanged += new ListChangedEventHandler(Projects_ListChanged);

            ToodleSyncManager.SyncStarting += new ToodleSyncManager.SyncStartingHandler(ToodleSyncManager_SyncStarting);

            ignoreEvents = true;

            SetAutoFillModes();

            // FindForm returns null when the control is not yet on a form, in which case
            // subscribing to the resize events throws; Initialise must therefore run after the
            // grid is parented.
            var form = this.FindForm();
            form.ResizeBegin += new EventHandler(MyForm_ResizeBegin);
            form.ResizeEnd += new EventHandler(MyForm_ResizeEnd);

            SetIconSize();
            SetColumnLayout();
            SetColumnHeaderContextMenu();
            SetRowHeights();
            ignoreEvents = false;
            ResumeLayout();

            // These handlers are attached after ResumeLayout so that the initial layout pass does
            // not trigger them.
            SizeChanged += new EventHandler(NotebookView_SizeChanged);

            FontChanged += new EventHandler(NotebookView_FontChanged);
            RowsAdded += new DataGridViewRowsAddedEventHandler(NotebookView_RowsAdded);
            // Requires ContextMenuStrip to be assigned before Initialise, since the property is
            // dereferenced here.
            ContextMenuStrip.Opening += new CancelEventHandler(ContextMenuStrip_Opening);

            ignoreEvents = false;           
        }

        void NotebookView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // New rows get the default height, so every row is resized again to the font-based
            // height.
            SetRowHeights();
        }

        void NotebookView_FontChanged(object sender, EventArgs e)
        {
            SetRowHeights();
        }

        private void SetAutoFillModes()
        {
            this.SuspendLayout();
            ignoreEvents = true;
            // Column 0 keeps a fixed width and is not user-resizable; every other column shares
            // spare width in proportion to its stored fill weight, indexed by column index.
            Dock = DockStyle.Fill;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            if(ColumnCount < 2)
                return;

            var iconCol = Columns[0];
            iconCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            iconCol.Resizable = DataGridViewTriState.False;

            for (int i = 1; i < ColumnCount; ++i)
            {
                var col = Columns[i];
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                col.FillWeight = App.Settings.NoteColumnFillWeights[i];
                col.Resizable = DataGridViewTriState.True;
            }

            ignoreEvents = false;
            this.ResumeLayout();
        }

        /// <summary>
        /// Stores the current fill weights of columns 1 and up, truncated to int, so that a user
        /// resize survives the next layout.
        /// </summary>
        void SaveColumnFillWeights()
        {
            for (int i = 1; i < ColumnCount; ++i)
            {
                var col = Columns[i];
                App.Settings.NoteColumnFillWeights[i] = (int)col.FillWeight;
            }
        }

        private void SetMinimumWidths()
        {
            // A sample text is measured with the grid font; the column at index 1 gets twice that
            // width and every later column gets one width as its minimum.
            int stdWidth = TextRenderer.MeasureText("x25/12/2017", Font).Width;
            for (int i = 1; i < ColumnCount; ++i)
                Columns[i].MinimumWidth = (i == 1) ? stdWidth * 2 : stdWidth;
        }    

		private void MyForm_ResizeEnd(object sender, EventArgs e)
		{
			// A zero width or height (for example while minimised) is skipped so that layout is
			// not computed against an empty area.
			if (Width > 0 && Height > 0)
				SetColumnLayout();
		}

		private void MyForm_ResizeBegin(object sender, EventArgs e)
		{
		}

		void HeaderContextMenu_Opening(object sender, CancelEventArgs e)
		{
			// Same font and icon-size matching as the row menu, applied to the column header menu.
			headerContextMenu.Font = Font;
			headerContextMenu.ImageScalingSize = App.IconSize;
		}

		private void NotebookView_SizeChanged(object sender, EventArgs e)
		{
			if (Width > 0 && Height > 0)
				SetColumnLayout();
		}

        private void picker_VisibleChanged(object sender, EventArgs e)
        {
            // Returns focus to the grid once a picker hides, so keyboard input goes back to the
            // rows.
            if (!((Control)sender).Visible)
                Focus();
        }

        public void SetColumnHeaderContextMenu()
        {
            // Rebuilds one checkable item per column in default order, with the column in Tag, so
            // a click can toggle that column; DefaultColumnOrder must have an entry for every
            // column.
            headerContextMenu.Items.Clear();
            for (int i = 0; i < Columns.Count; ++i)
            {
                var col = Columns[DefaultColumnOrder[i]];
                col.HeaderCell.ContextMenuStrip = headerContextMenu;

                var item = new CheckedToolStripMenuItem();
                item.Text = col.ToolTipText;
                item.Checked = col.Visible;
                item.Tag = col;
                headerContextMenu.Items.Add(item);
            }
        }

        public int SuggestDisplayIndex(DataGridViewColumn col)
        {
            // Returns the column's position in DefaultColumnOrder, or the last display index when
            // the column is not listed there.
            for (int i = 0; i < DefaultColumnOrder.Length; ++i)
            {
                if (DefaultColumnOrder[i] == col.Index)
                    return i;
            }

            return Columns.Count - 1;
        }

		private void ToodleSyncManager_SyncStarting(object sender, EventArgs e)
		{
			// Commits any pending cell edit before a sync starts, so the sync works with the
			// edited value rather than the old one.
			if (IsCurrentCellDirty)
			{
				this.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void Projects_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Any change to the project list rebuilds the combo's items, keeping the drop-down in
			// step with App.Projects.
			SetProjectCombo(App.Projects);
		}

        void headerContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var item = e.ClickedItem as ToolStripMenuItem;

            var col = item.Tag as DataGridViewColumn;
            // Toggles the clicked column, re-places a newly shown column at its default position,
            // pushes hidden columns to the end, then saves the visibility under the column's
            // index; ignoreEvents keeps these display-index moves from being saved as a user
            // reorder.
            ignoreEvents = true;
            col.Visible = !col.Visible;
            item.Checked = col.Visible;

            if (col.Visible)
                col.DisplayIndex = SuggestDisplayIndex(col);

            PutHiddenColumnsAtEnd();

            int colindex = col.Index;
            if (App.Settings.NoteColumnVisibilities[colindex] != col.Visible)
                App.Settings.NoteColumnVisibilities[colindex] = col.Visible;               

            ignoreEvents = false;
        }
        
        private void SetRowHeights()
        {
            // Integer arithmetic: a font height of 15 gives 15*120/100 = 18, plus 5 = 23 pixels
            // for every row and for the header.
            int lineHeight = FontHeight * 120 / 100;
            lineHeight += 5;

            foreach (DataGridViewRow row in Rows)
                row.Height = lineHeight;

            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            ColumnHeadersHeight = lineHeight;
        }

        private void SetIconSize()
        {
            // With a font height of 15, the line height is 18 and the icon size is 18*80/100 = 14
            // (truncated), so the icon column becomes 18 wide.
            int lineHeight = FontHeight * 120 / 100;
            iconSize = lineHeight * 80 / 100;
        }

        private void SetColumnLayout()
		{
			if (ColumnCount < 1)
				return;

			ignoreEvents = true;
			SuspendLayout();

			try
			{
				// NoteColumnIndexes maps column index to display index; indexedOrder inverts it.
				// With settings {0,2,1,3,4}, indexedOrder is {0,2,1,3,4}, so column 2 is shown at
				// position 1 and column 1 at position 2.
				int[] indexedOrder = new int[Columns.Count];
				for (int i = Columns.Count - 1; i >= 0; --i)
					indexedOrder[App.Settings.NoteColumnIndexes[i]] = i;

				for (int i = 0; i < Columns.Count; ++i)
				{
					int col = indexedOrder[i];
					Columns[col].DisplayIndex = i;
					if (col == 0)
						Columns[col].Width = iconSize + 4;

					Columns[i].Visible = App.Settings.NoteColumnVisibilities[i];
				}

				PutHiddenColumnsAtEnd();
			}
			catch
			{
                // A bad stored mapping (duplicate or out-of-range entries) throws while the
                // columns are reordered; the fallback restores natural order for the first five
                // columns.
                for (int i = 0; i < 5; ++i)
					Columns[i].DisplayIndex = i;
			}

			ResumeLayout();
			ignoreEvents = false;
		}

		private void PutHiddenColumnsAtEnd()
		{
			var visibleCols = new List<DataGridViewColumn>();
			var invisibleCols = new List<DataGridViewColumn>();

			for (int i = 0; i < Columns.Count; ++i)
			{
				if (Columns[i].Visible)
					visibleCols.Add(Columns[i]);
				else
					invisibleCols.Add(Columns[i]);
			}

			if (invisibleCols.Count > 0)
			{
				// Hidden columns are sorted by their current display index and then given the last
				// positions, counting down from the end, so their relative order is kept. With
				// five columns and hidden columns at display positions 1 and 3, they move to 3 and
				// 4.
				invisibleCols.Sort(new Comparison<DataGridViewColumn>(CompareColumnDisplayIndexes));

				int value = this.Columns.Count - 1;
				for (int i = invisibleCols.Count - 1; i >= 0; --i)
					invisibleCols[i].DisplayIndex = value--;
			}
		}

		private static int CompareColumnDisplayIndexes(DataGridViewColumn x, DataGridViewColumn y)
		{
			// A null column sorts before any non-null column, and two nulls compare equal.
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return -1;
			}
			else
			{
				if (y == null)
					return 1;
				else
					return x.DisplayIndex.CompareTo(y.DisplayIndex);
			}
		}

		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			base.OnColumnWidthChanged(e);

			if (!ignoreEvents)
			{
				// The icon column is pinned to iconSize + 4 whenever the user resizes it;
				// ignoreEvents is raised so that setting Width, which raises this event again, is
				// not handled twice.
				if (e.Column.Index == 0)
				{
					ignoreEvents = true;
					e.Column.Width = iconSize + 4;
					ignoreEvents = false;
				}
				SaveColumnFillWeights();
			}
		}

		private float MeasureColumnWidths()
		{
			// Sums the widths of the visible columns only; FillColumnsHorizontally compares this
			// total with the grid width.
			float width = 0;
			foreach (DataGridViewColumn col in Columns)
			{
				if (col.Visible)
					width += col.Width;
			}

			return width;
		}

        public void SetProjectCombo(ProjectList projects)
        {
            // The grid must have a combo column named NoteProject, otherwise setting DataSource
            // fails. NullProject is added first so the drop-down offers a "no project" choice
            // ahead of the real projects.
            var projectColumn = FindColumn("NoteProject") as DataGridViewComboBoxColumn;
            projectValues.Clear();
            projectValues.Add(Project.NullProject);
            foreach (Project p in projects)
                projectValues.Add(p);

            projectColumn.DataSource = projectValues;
            AdjustDropDownWidth(projectColumn);
        }

        private void AdjustDropDownWidth(DataGridViewComboBoxColumn combo)
        {
            int maxWidth = 0;

            foreach (var item in combo.Items)
            {
                string itemText;
                Type itemType = item.GetType();
                // With no DisplayMember the item's ToString is measured; otherwise that property
                // is read by reflection, as the combo would display it.
                if (combo.DisplayMember.CompareTo("") == 0)
                    itemText = item.ToString();
                else
                    itemText = itemType.GetProperty(combo.DisplayMember).GetValue(item, null).ToString();

                if (TextRenderer.MeasureText(itemText, Font).Width > maxWidth)
                    maxWidth = TextRenderer.MeasureText(itemText, Font).Width;
            }
            // The widest item text plus 15 pixels of padding; for example, a widest text of 120
            // gives a drop-down 135 wide.
            combo.DropDownWidth = maxWidth + 15;
        }

        public DataGridViewColumn FindColumn(string columnName)
        {
            // Exact, case-sensitive match on Name; returns null when no column matches.
            foreach (DataGridViewColumn column in Columns)
            {
                if (column.Name == columnName)
                    return column;
            }

            return null;
        }

        private SortOrder GetColumnSortOrder(int columnIndex)
        {
            DataGridViewColumn column = Columns[columnIndex];
            // Multi-column sort descriptions take precedence. A column counts as sorted when its
            // sortable property, with the icon column mapped to HasNote, matches a description's
            // property name.
            if (App.Settings.NoteSortDescriptions != null)
            {
                foreach (ListSortDescription sortDesc in App.Settings.NoteSortDescriptions)
                {
                    if (GetSortableProperty(column.DataPropertyName) == sortDesc.PropertyDescriptor.Name)
                    {
                        switch (sortDesc.SortDirection)
                        {
                            case ListSortDirection.Ascending:
                                return SortOrder.Ascending;
                            case ListSortDirection.Descending:
                                return SortOrder.Descending;
                            default:
                                return SortOrder.None;
                        }
                    }
                }

                return SortOrder.None;
            }
            else
            {
                // Without descriptions, only the single stored sort column reports a direction.
                if (App.Settings.NoteSortColumn == columnIndex)
                {
                    if (App.Settings.NoteSortAscending)
                        return SortOrder.Ascending;
                    else
                        return SortOrder.Descending;
                }
                return SortOrder.None;
            }
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0)
                return;

            Bitmap noteImage = EldeTec.Properties.Resources.Note_256;

            if (e.RowIndex >= 0)
            {
                // For data rows only the icon column is custom-drawn; other cells return early and
                // get default painting.
                if (e.ColumnIndex > 0)
                    return;

                e.PaintBackground(e.ClipBounds, false);

                Size iconSize = App.IconSize;
                int noteIconHeight = iconSize.Height;
                int noteIconWidth = iconSize.Width;

                Point noteImageLocation = e.CellBounds.Location;
                // Centres the icon in the cell: a 20-pixel cell with a 16-pixel icon gives an
                // offset of (20-16)/2 = 2 on that axis.
                int offsetX = (e.CellBounds.Width - noteIconWidth) / 2;
                int offsetY = (e.CellBounds.Height - noteIconHeight) / 2;
                noteImageLocation.X += offsetX;
                noteImageLocation.Y += offsetY;
                Size noteImageSize = new Size(noteIconWidth, noteIconHeight);

                Rectangle noteIconRect = new Rectangle(noteImageLocation, noteImageSize);
                e.Graphics.DrawImage(noteImage, noteIconRect);

                e.Handled = true;
            }
            else
            {

                // Header cells (row -1) are fully owner-drawn: the icon for column 0, bold header
                // text for the others, then a sort arrow if one applies.
                e.PaintBackground(e.ClipBounds, false);

                Size iconSize = App.IconSize;
                int iconHeight = iconSize.Height;
                int iconWidth = iconSize.Width;

                if (e.ColumnIndex == 0)
                {
                    Point imgLoc = e.CellBounds.Location;
                    int offsetX = (e.CellBounds.Width - iconWidth) / 2;
                    int offsetY = (e.CellBounds.Height - iconHeight) / 2;
                    imgLoc.X += offsetX;
                    imgLoc.Y += offsetY;
                    Size imgSize = new Size(iconWidth, iconHeight);

                    Rectangle imageRect = new Rectangle(imgLoc, imgSize);
                    e.Graphics.DrawImage(noteImage, imageRect);
                }
                else
                {
                    Font cellFont = new Font(this.Font, FontStyle.Bold);
                    Point cellTextLocation = e.CellBounds.Location;
                    int offsetY = (e.CellBounds.Height - cellFont.Height) / 2;
                    int offsetX = 2;
                    cellTextLocation.Y += offsetY;
                    cellTextLocation.X += offsetX;

                    e.Graphics.DrawString(e.Value as string, cellFont, new SolidBrush(e.CellStyle.ForeColor), cellTextLocation);
                }

                SortOrder sortOrder = GetColumnSortOrder(e.ColumnIndex);
                if (sortOrder != SortOrder.None)
                {
                    Bitmap arrowImage = (sortOrder == SortOrder.Ascending) ? EldeTec.Properties.Resources.Glyph16Ascending : EldeTec.Properties.Resources.Glyph16Descending;

                    Point arrowImageLoc = e.CellBounds.Location;
                    // The arrow is placed 17 pixels in from the cell's right edge and 2 pixels
                    // above its top.
                    arrowImageLoc.X += (e.CellBounds.Width - 17);

                    arrowImageLoc.Y -= 2;

                    e.Graphics.DrawImage(arrowImage, arrowImageLoc);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Not calling the base method suppresses both the DataError event and the default error
        /// dialog, so rejected values leave the cell silently.
        /// </summary>
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
        }

        protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
        {
            // Time columns accept free text. Empty text parses to TimeSpan.Zero, and anything
            // DateTime.Parse accepts keeps only its time of day, so "14:30" becomes 14:30:00.
            if (Columns[e.ColumnIndex].Name == "DueTime" || Columns[e.ColumnIndex].Name == "StartTime")
            {
                TimeSpan result;

                string timeString = e.Value as string;
                if (string.IsNullOrEmpty(timeString))
                {
                    e.Value = TimeSpan.Zero;
                    e.ParsingApplied = true;
                }
                else
                {
                    if (e.Value != null)
                    {
                        try
                        {
                            result = DateTime.Parse(e.Value.ToString()).TimeOfDay;
                            e.Value = result;
                            e.ParsingApplied = true;
                        }
                        catch (FormatException)
                        {
                            // An unparseable value leaves ParsingApplied false, so the grid's own
                            // parsing is attempted.
                            e.ParsingApplied = false;
                        }
                    }
                }
            }
        }

        protected override void OnRowContextMenuStripNeeded(DataGridViewRowContextMenuStripNeededEventArgs e)
        {
            base.OnRowContextMenuStripNeeded(e);
        }

		protected override void OnSelectionChanged(EventArgs e)
		{
			base.OnSelectionChanged(e);
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
            if (App.Notes == null || App.Notes.Count == 0)
				return;

			if (e.RowIndex >= 0)
			{
				mouseDownIndex = e.RowIndex;
                // A left press on the icon column without Shift starts a drag of the selection;
                // Ctrl adds the row to the existing selection instead of replacing it. Returning
                // skips the base handler, so the grid's own selection logic does not run for this
                // press.
                if (Columns[e.ColumnIndex].Name == "IconImage"
					&& e.Button == MouseButtons.Left 
			        && Control.ModifierKeys != Keys.Shift)
				{
					if (Control.ModifierKeys != Keys.Control)
					{
						SelectNone();
						CurrentCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
					}
					Rows[e.RowIndex].Selected = true;

					Note[] selectedNotes = SelectedNotes;
					if (selectedNotes != null && selectedNotes.Length > 0)
					{
						// The note list is copied before the drag, and OnDragEnter accepts only
						// data of type List<Note>.
						var dragNotes = new List<Note>(selectedNotes);
						if (dragNotes != null)
							DoDragDrop(dragNotes, DragDropEffects.Move);
					}

					return;
				}
			}

            // Header presses (row -1) still reach the base handler so column sorting and resizing
            // work.
            bool validCellClick = (e.RowIndex >= -1) && (e.RowIndex < RowCount);
            if (validCellClick)
            {
                base.OnCellMouseDown(e);
            }
        }

        /// <summary>
        /// Forces a repaint of the visible cells of the selected rows, so a change of selection
        /// colour on focus or enter/leave shows at once.
        /// </summary>
        private void RedrawSelectedRows()
        {
            if (SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in SelectedRows)
                {
                    if (!row.Displayed)
                        continue;

                    for (int i = 0; i < Columns.Count; ++i)
                    {
                        if (!(Columns[i].Displayed))
                            continue;

                        UpdateCellValue(i, row.Index);
                    }
                }
            }
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            base.OnCellBeginEdit(e);
            // The flag marks a real edit in progress, so OnCellEndEdit reports OnNoteEdited only
            // once for each edit that began.
            IsCellEditing = true;
        }
		
        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
            base.OnCellEndEdit(e);
            if (IsCellEditing)
            {
                IsCellEditing = false;
                // Here the edited note is read from the bound Notebook by row index rather than
                // from App.Notes.
                Note n = ((Notebook)DataSource)[e.RowIndex];
                App.Notes.OnNoteEdited(n);
            }
        }

        protected void FillColumnsHorizontally()
		{
			float columnWidths = MeasureColumnWidths();
			// Any width left over after the visible columns goes to the title column; nothing
			// happens when the columns already fill or overflow the grid.
			float extraSpace = this.Width - columnWidths;
			if (extraSpace > 0)
			{
				var col = FindColumn("NoteTitle");
				if (col != null && col.Visible)
					col.Width += (int)extraSpace;
			}
		}

        protected override void OnLostFocus(EventArgs e)
		{		
			RedrawSelectedRows();
			base.OnLostFocus(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			RedrawSelectedRows();
			base.OnGotFocus(e);
		}

		protected override void OnEnter(EventArgs e)
		{
			// Selection colour shows focus: the system highlight colour while the grid is active,
			// slate grey after it is left.
			DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
			// Layout is reapplied from settings each time the grid is entered.
			this.SetColumnLayout();
			RedrawSelectedRows();
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			DefaultCellStyle.SelectionBackColor = Color.SlateGray;
			RedrawSelectedRows();
			base.OnLeave(e);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
            // if the object being dragged is a list of notes, allow the drag
            if (e.Data.GetDataPresent(typeof(List<Note>)))
            {
                e.Effect = DragDropEffects.Move;
				lastHoverIndex = -1;
				hoverIndex = -1;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }

			base.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			Point location = this.PointToClient(new Point(e.X, e.Y));
			// Hit-testing needs client coordinates, while DragEventArgs reports the pointer in
			// screen coordinates.
			DataGridView.HitTestInfo hit = this.HitTest(location.X, location.Y);

			int iconColIndex = FindColumn("IconImage").Index;

			int newHoverIndex = hit.RowIndex;
			// Nothing is repainted or scrolled while the pointer stays on the same row, or when it
			// is over the row the drag started from.
			if (newHoverIndex == hoverIndex)
				return;

			if (newHoverIndex == mouseDownIndex)
				return;

			if (newHoverIndex >= 0)
			{
				lastHoverIndex = hoverIndex;
				hoverIndex = newHoverIndex;
			}

			// The previous and new hover rows have their icon cell repainted, so the drop-target
			// highlight follows the pointer.
			if (lastHoverIndex >= 0)
				UpdateCellValue(iconColIndex, lastHoverIndex);

			if (newHoverIndex >= 0)
				UpdateCellValue(iconColIndex, newHoverIndex);

            // Scrolls one row per DragOver event when the pointer is near the top edge (40 pixels)
            // or the bottom edge (10 pixels), measured from Location and the grid's size.
            if (e.Y <= this.PointToScreen(this.Location).Y + 40 && FirstDisplayedScrollingRowIndex > 0)
                --FirstDisplayedScrollingRowIndex;
            if (e.Y >= this.PointToScreen(new Point(this.Location.X + Width, this.Location.Y + Height)).Y - 10
                && FirstDisplayedScrollingRowIndex < Rows.Count)
                ++FirstDisplayedScrollingRowIndex;

			base.OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			int iconColIndex = FindColumn("IconImage").Index;
            
			// Clears the hover marker and repaints the last hovered icon cell, so no highlight
			// remains after the drag leaves.
			lastHoverIndex = hoverIndex;
			hoverIndex = -1;
			if (lastHoverIndex >= 0)
				UpdateCellValue(iconColIndex, lastHoverIndex);

			lastHoverIndex = -1;

			base.OnDragLeave(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			int iconColIndex = FindColumn("IconImage").Index;

			// Same hover cleanup as OnDragLeave, done before the drop is handled.
			lastHoverIndex = hoverIndex;
			hoverIndex = -1;
			if (lastHoverIndex >= 0)
				UpdateCellValue(iconColIndex, lastHoverIndex);

			lastHoverIndex = -1;

			Point location = this.PointToClient(new Point(e.X, e.Y));
			HitTestInfo hit = this.HitTest(location.X, location.Y);

			int dropAtRowIndex = hit.RowIndex;

			if (dropAtRowIndex != mouseDownIndex)
			{
				if (dropAtRowIndex >= 0)
				{
                    // The scroll position is saved before the filter refresh and restored after
                    // it, when still in range, so the view does not jump.
                    int firstDisplayedRow = FirstDisplayedScrollingRowIndex;

					Note dropAt = App.Notes[dropAtRowIndex];

					var notes = (List<Note>)e.Data.GetData(typeof(List<Note>));
					if (notes == null || notes.Count == 0)
						return;

                    App.Notes.RefreshFilter(true);

                    if (firstDisplayedRow < Rows.Count)
                        this.FirstDisplayedScrollingRowIndex = firstDisplayedRow;
				}
			}
			else
			{
				// lastHoverIndex has just been reset to -1, so a drop on the row where the drag
				// began is passed to OnCellClick, and a press and release on the icon still acts
				// as a click.
				if (lastHoverIndex == -1)
					OnCellClick(new DataGridViewCellEventArgs(hit.ColumnIndex, hit.RowIndex));
			}

			base.OnDragDrop(e);
		}

		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (e.RowIndex < 0)
				return;

			// Guards against rows or columns outside the bound Notebook, such as the new-row
			// placeholder, before reading the column name.
			Notebook notes = ((Notebook)DataSource);
			if (e.RowIndex >= notes.Count)
				return;

			if (e.ColumnIndex < 0)
				return;

			if (e.ColumnIndex >= Columns.Count)
				return;


            string columnName = this.Columns[e.ColumnIndex].Name;
			// Title and project cells enter edit mode on a single click; passing false means the
			// text is not all selected.
			if (columnName == "NoteTitle" || columnName == "NoteProject")
				this.BeginEdit(false);
		}

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			// Text boxes get their own menu through ContextMenuWrapper; other editors share the
			// grid's ContextMenuStrip.
			if (e.Control is DataGridViewTextBoxEditingControl)
				new ContextMenuWrapper((TextBox)e.Control);
			else
                e.Control.ContextMenuStrip = ContextMenuStrip;
			TaskListView.SelectCellValue(e.Control as ComboBox, CurrentCell);

			base.OnEditingControlShowing(e);
		}

		private void ShowPicker(Control picker, int col, int row)
		{
			Rectangle cellRect = this.GetCellDisplayRectangle(col, row, true);

			Point pickerLoc = cellRect.Location;
			// The picker opens below the cell. If it runs past the right edge it is right-aligned
			// with the cell, and if it still overflows it moves to the left of the cell. If it
			// runs past the bottom it goes above the cell, or to the top when there is no room
			// above.
			pickerLoc.Y += cellRect.Height;

			if (pickerLoc.X + picker.Width > Width)
			{
				pickerLoc.X = pickerLoc.X + cellRect.Width - picker.Width;
				if (pickerLoc.X + picker.Width > Width)
				{
					pickerLoc.X = cellRect.Location.X - picker.Width;
				}
			}
			if (pickerLoc.Y + picker.Height > Height)
			{
				// move it up
				if (cellRect.Top > picker.Height)
					pickerLoc.Y = cellRect.Top - picker.Height;
				else
					pickerLoc.Y = 0;
			}

			picker.Location = pickerLoc;
			picker.Visible = true;
			picker.Focus();
		}

		#endregion

        public static string GetSortableProperty(string prop)
        {
            // The icon column sorts by the HasNote property; every other column sorts by its own
            // data property name.
            if (prop == "IconImage")
                return "HasNote";

            return prop;
        }

        #region Overrides of DataGridView

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            var column = Columns[e.ColumnIndex];
            // Header clicks sort through the data source, with column 0 sorting by HasNote.
            if (e.ColumnIndex == 0)
            {
                Sort(column, "HasNote");
            }
            else
            {
                Sort(column);
            }
            base.OnColumnHeaderMouseClick(e);
        }

        protected override void OnColumnDisplayIndexChanged(DataGridViewColumnEventArgs e)
        {
            if (!ignoreEvents)
            {
                // User drags of column headers are saved as that column's display index;
                // programmatic moves are skipped through ignoreEvents.
                App.Settings.NoteColumnIndexes[e.Column.Index] = e.Column.DisplayIndex;
            }
            base.OnColumnDisplayIndexChanged(e);
        }

        public void ApplySortSettings()
        {
            // Saved multi-column descriptions win; otherwise a stored single-column sort is
            // reapplied if its index is still a valid column.
            if (App.Settings.NoteSortDescriptions != null && App.Settings.NoteSortDescriptions.Count > 0)
            {
                App.Notes.ApplySort(App.Settings.NoteSortDescriptions);
            }
            else if (App.Settings.NoteSortColumn >= 0 && App.Settings.NoteSortColumn < Columns.Count)
            {
                var col = Columns[App.Settings.NoteSortColumn];
                ListSortDirection sortOrder = App.Settings.NoteSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                var sortProperty = GetSortableProperty(col.DataPropertyName);

                App.Notes.ApplySort(sortProperty, sortOrder);
                sortedImageColumn = col;
            }
        }

        private void Sort(DataGridViewColumn column)
        {
            Sort(column, column.DataPropertyName);
        }

        private void Sort(DataGridViewColumn column, string property)
        {
            if (column == null)
                return;

            // The current sort column is taken from the grid when set, otherwise from
            // sortedImageColumn. Clicking the column already sorted ascending flips it to
            // descending; any other column, no previous sort, or a saved multi-column sort starts
            // ascending.
            var gridSortState = SortedColumn == null ? sortedImageColumn : SortedColumn;
            ListSortDirection sortOrder;
            if (gridSortState == null || App.Settings.NoteSortDescriptions != null)
            {
                sortOrder = ListSortDirection.Ascending; // first sort
            }
            else
            {
                var gridSortOrder = GetColumnSortOrder(gridSortState.Index) == SortOrder.Descending ? System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.Ascending;

                // change to another column/sort order
                if (gridSortState == column
                    && gridSortOrder == System.Windows.Forms.SortOrder.Ascending)
                {
                    sortOrder = ListSortDirection.Descending;
                }
                else // different column
                {
                    sortOrder = ListSortDirection.Ascending;
                }
            }

            var notebook = (DataSource as Notebook);
            sortedImageColumn = column;
            notebook.ApplySort(property, sortOrder);

            // Records the single-column sort and drops any multi-column descriptions, so
            // ApplySortSettings and the arrow painting use this column from now on.
            App.Settings.NoteSortColumn = column.Index;
            App.Settings.NoteSortAscending = (sortOrder == ListSortDirection.Ascending);

            App.Settings.NoteSortDescriptions = null;

            // Repaints the headers so the sort arrow moves to the new column.
            Refresh();
        }

        public void Sort(ListSortDescriptionCollection sorts)
        {
            if (sorts == null || sorts.Count == 0)
                return;

            var notebook = (DataSource as Notebook);
            // Applies several sort keys at once; unlike the single-column sort, App.Settings is
            // not updated here.
            notebook.ApplySort(sorts);

            Refresh();
        }

        protected override void OnSorted(EventArgs e)
        {
            // Only sorts done by the grid itself set SortedColumn; those clear sortedImageColumn
            // and are saved as the single sort column.
            if (SortedColumn == null)
                return;

            sortedImageColumn = null;
            App.Settings.NoteSortColumn = SortedColumn.Index;
            App.Settings.NoteSortAscending = (SortOrder == System.Windows.Forms.SortOrder.Ascending);
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            // Checkbox edits are committed as soon as the box is clicked, instead of waiting for
            // the cell to lose focus.
            if (IsCurrentCellDirty
                && Columns[CurrentCell.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            base.OnCurrentCellDirtyStateChanged(e);
        }

        #endregion

        public void ShowColumnHeaderContextMenu()
        {
            // The header menu opens at the screen point of Location, which Location gives relative
            // to the parent.
            Point p = PointToScreen(Location);
            headerContextMenu.Show(p);
        }

        public void ShowDefaultColumns()
        {
            for (int i = 0; i < ColumnCount; ++i)
            {
                DataGridViewColumn col = Columns[i];
                // Only the first three columns by index stay visible. Each is re-placed at its
                // default display position, and any changed visibility is saved.
                if (i < 3)
                    col.Visible = true;
                else
                    col.Visible = false;

                if (col.Visible)
                    col.DisplayIndex = SuggestDisplayIndex(col);

                if (App.Settings.NoteColumnVisibilities[i] != col.Visible)
                        App.Settings.NoteColumnVisibilities[i] = col.Visible;
            }

            // Hidden columns move to the end, and the header menu is rebuilt so its check marks
            // match the new visibility.
            PutHiddenColumnsAtEnd();
            SetColumnHeaderContextMenu();
        }
    }
}
