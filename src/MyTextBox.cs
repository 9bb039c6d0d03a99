/*
 * Extends a text box with a Cut, Copy and Paste context menu whose items are shown and enabled
 * from the Can queries each time it opens. It also selects all text on focus and measures the
 * height its text needs. The menu handlers call the text box's own clipboard operations, and in
 * read-only mode Copy with no selection copies the whole text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EldeTec
{
  public class MyTextBox : TextBox
  {

    #region Designer

    protected ContextMenuStrip menu;
    private ToolStripMenuItem cut, copy, paste;

    #endregion

    public bool IsEmpty
    {
      get
      {
        if (string.IsNullOrEmpty(Text))
          return true;
        return false;
      }
    }

    #region Constructor

    public MyTextBox()
    {
      this.cut = new ToolStripMenuItem("Cu&t", EldeTec.Properties.Resources.Cut);
      this.copy = new ToolStripMenuItem("&Copy", EldeTec.Properties.Resources.Copy);
      this.paste = new ToolStripMenuItem("&Paste", EldeTec.Properties.Resources.Paste);
      this.menu = new ContextMenuStrip();
      this.menu.Items.Add(this.cut);
      this.menu.Items.Add(this.copy);
      this.menu.Items.Add(this.paste);
      this.cut.Click += new EventHandler(this.cut_Click);
      this.copy.Click += new EventHandler(this.copy_Click);
      this.paste.Click += new EventHandler(this.paste_Click);
      this.menu.Opening += new CancelEventHandler(this.menu_Opening);
      this.ContextMenuStrip = this.menu;
      this.ShortcutsEnabled = true;
    }
    #endregion

    #region Edit menu
    private void menu_Opening(object sender, CancelEventArgs e)
    {
      paste.Visible = !this.ReadOnly;
      cut.Visible = !this.ReadOnly;

      copy.Enabled = CanCopy;
      if (!this.ReadOnly)
      {
        paste.Enabled = CanPaste;
        cut.Enabled = CanCut;
      }
    }

    private void paste_Click(object sender, EventArgs e)
    {
      base.Paste();
    }

    private void copy_Click(object sender, EventArgs e)
    {
      // SelectAll then Copy puts the whole text on the clipboard; resetting the length to 0 keeps
      // the text from staying highlighted.
      if (this.ReadOnly && this.SelectionLength == 0)
      {
        this.SelectAll();
        this.Copy();
        this.SelectionLength = 0;
      }
      else
        this.Copy();
    }

    private void cut_Click(object sender, EventArgs e)
    {
      this.Cut();
    }
    #endregion Edit commands


    #region Queries


    public bool CanCut
    {
      get { return this.SelectionLength > 0 && !this.ReadOnly; }
    }

    public bool CanCopy
    {
      get { return this.ReadOnly || this.SelectionLength > 0; }
    }

    public bool CanPaste
    {
      get { return !this.ReadOnly && Clipboard.ContainsText(); }
    }
    #endregion Queries


    /// <summary>
    /// Every focus gain selects the entire text: for 12 characters that is start 0, length 12, so
    /// typing replaces it.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      this.SelectionStart = 0;
      this.SelectionLength = (this.Text.Length);
    }

    /// <summary>
    /// The line count is the line holding the last character index plus one, and border plus
    /// padding is the gap between Height and ClientSize.Height. E.g. Font.Height 13, two lines and
    /// a 4-pixel gap give 13*2 + 3 + 4 = 33.
    /// </summary>
    public int MeasureTextHeight()
    {
      int  textLinesCount = this.GetLineFromCharIndex(this.TextLength) + 1;
      int borderAndPad = this.Height - this.ClientSize.Height;
      return this.Font.Height * textLinesCount + (3) + borderAndPad;
    }
  }
}
