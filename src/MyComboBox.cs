/*
 * Gives a combo box a Cut, Copy and Paste context menu, and its own private methods do the
 * clipboard work on the selected edit text. When the menu opens, the CanCut, CanCopy and CanPaste
 * queries decide which items show and which are enabled. They use the selection length, the
 * clipboard and the ReadOnly flag, and a click then runs the matching operation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace EldeTec
{
  /// <summary>
  /// A custom combo box
  /// </summary>
  public class MyComboBox : ComboBox
  {

    #region Designer

    protected ContextMenuStrip menu;
    private ToolStripMenuItem cut, copy, paste;

    /// <summary>
    /// When true, Cut and Paste are hidden in the menu and Copy takes the whole text if nothing is
    /// selected.
    /// </summary>
    private bool ReadOnly;

    #endregion


    #region Constructor

    public MyComboBox()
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
    }
    #endregion

    #region Edit menu
    /// <summary>
    /// This runs on every opening, so the items match the current selection and clipboard. While
    /// read-only, Cut and Paste are hidden and their Enabled state is left unchanged.
    /// </summary>
    private void menu_Opening(object sender, CancelEventArgs e)
    {
      paste.Visible = !ReadOnly;
      cut.Visible = !ReadOnly;

      copy.Enabled = CanCopy;
      if (!ReadOnly)
      {
        paste.Enabled = CanPaste;
        cut.Enabled = CanCut;
      }
    }

    private void paste_Click(object sender, EventArgs e)
    {
      Paste();
    }

    private void Paste()
    {
      var s = Clipboard.GetText();
      this.SelectedText = s;
    }

    private void copy_Click(object sender, EventArgs e)
    {
      // With no selection in read-only mode, the whole text is selected and copied, then the
      // length is reset to 0, which leaves the caret at the start.
      if (ReadOnly && SelectionLength == 0)
      {
        SelectAll();
        Copy();
        SelectionLength = 0;
      }
      else
      {
        Copy();
      }
    }

    private void Copy()
    {
      Clipboard.SetText(SelectedText);
    }

    private void cut_Click(object sender, EventArgs e)
    {
      Cut();
    }

    private void Cut()
    {
      Clipboard.SetText(this.SelectedText);
      this.SelectedText = "";
    }


    #endregion Edit commands


    #region Queries


    public bool CanCut
    {
      get { return this.SelectionLength > 0 && !ReadOnly; }
    }

    public bool CanCopy
    {
      get { return ReadOnly || this.SelectionLength > 0; }
    }

    public bool CanPaste
    {
      get { return !this.ReadOnly && Clipboard.ContainsText(); }
    }
    #endregion Queries

    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout(levent);
      // Clearing the selection here keeps an unfocused combo box from showing its text highlighted
      // after a layout pass.
      if (Focused == false )
      {
        this.SelectionLength = 0;
      }
    }
  }
}
