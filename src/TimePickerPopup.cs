using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec {
  /// <summary>
  /// Drop-down list of times shown by the TimePicker.
  /// </summary>
  public partial class TimePickerPopup : UserControl, IPicker, INotifyPropertyChanged {

    #region Constructor

    public TimePickerPopup() {
      InitializeComponent();
      listView.KeyDown += listView_KeyDown;
      listView.PreviewKeyDown += listView_PreviewKeyDown;
    }

    void listView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
      // Marking Return and Escape as input keys delivers them to KeyDown rather than letting the
      // form treat them as accept or cancel.
      if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
        e.IsInputKey = true;
    }

    void listView_KeyDown(object sender, KeyEventArgs e) {
      switch (e.KeyCode) {
        case Keys.Return: {
          e.Handled = true;
          e.SuppressKeyPress = true;
          // With no time selected there is nothing to pick.
          if (listView.SelectedItems.Count == 0)
            break;
          // DisplayText is set before closing so that PropertyChanged hands the time to the picker
          // first.
          this.DisplayText  = listView.SelectedItems[0].Text;
          // With a close delegate, closing is left to it and TimePicked is not raised here.
          if (ClosePicker != null)
            ClosePicker();
          else
            OnTimePicked();
          break;
        }
        case Keys.Escape: case Keys.F4: {
          e.Handled = true;
          e.SuppressKeyPress = true;
          if (ClosePicker != null)
            ClosePicker();
          else
            OnCancelled();
          break;
        }
      }
    }
    #endregion

    #region Code

    /// <summary>
    /// Handle a time being selected.
    /// </summary>
    private void listView_Click(object sender, EventArgs e) {
      // Unlike Return, a click raises TimePicked even when a close delegate exists.
      this.DisplayText = listView.SelectedItems[0].Text;
      if (ClosePicker != null)
        ClosePicker();
      OnTimePicked();
    }

    private void OnTimePicked() {
      if (TimePicked != null)
        TimePicked(this, EventArgs.Empty);
    }

    private void OnCancelled() {
      if (Cancelled != null)
        Cancelled(this, EventArgs.Empty);
    }

    #endregion

    #region Initialization

    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      // App.Font is optional; without it the designer font stays.
      if (App.Font != null)
        this.listView.Font = App.Font;
      PopulateList();
    }

    protected override void OnGotFocus(EventArgs e) {
      // Passes focus to the list so arrow keys move through the times at once.
      listView.Focus();
    }

    protected override void OnLayout(LayoutEventArgs e) {
      base.OnLayout(e);

      // Determine how wide the control needs to be.
      if (this.listView.Items.Count < 1) return;
      // The width is that of the widest item text, and the column gets the same width so no entry
      // is clipped.
      float widest = 0;
      using (Graphics g = this.CreateGraphics()) {
        for (int i = 0; i < listView.Items.Count; i++) {
          string   item  = listView.Items[i].ToString();
          float    width = g.MeasureString(item, this.Font).Width;
          if (width > widest) widest = width;
        }
      }

      // Make ourselves and the ListView that wide.
      listView.Width                       = (int)widest;
      listView.Columns[0].Width            = (int)widest;
      this.Width                           = listView.Width;
      // Details view and the hidden header are reapplied on every layout pass.
      listView.View                        = View.Details;

      // Hide the header.
      listView.HeaderStyle                 = ColumnHeaderStyle.None;
    }

    public void PopulateList() {
      listView.SuspendLayout();
      // Clearing first makes repeated calls rebuild the list instead of appending to it.
      listView.Items.Clear();

      var span = new TimeSpan(0, 30, 0);
      // The list holds 48 entries, "None" followed by 47 half-hour times from 12:30 AM to 11:30
      // PM; midnight itself is not offered.
      var time  = DateTime.MinValue + span; // 12:30 AM.
      listView.Items.Add("None");
      for (int i = 1; i < 48; i++) {
        string text = time.ToShortTimeString();
        listView.Items.Add(text);
        time += span;
      }
      listView.ResumeLayout();
    }

    #endregion

    #region IPicker

    /// <summary>
    /// Gets or sets the PickerControl that hosts this popup.
    /// </summary>
    public PickerControl Picker { get; set; }

    /// <summary>
    /// Raised when a time is selected from the TimePickerPopup.
    /// </summary>
    public event EventHandler TimePicked;

    /// <summary>
    /// Raised when the time selection is cancelled from the TimePickerPopup.
    /// </summary>
    public event EventHandler Cancelled;

    /// <summary>
    /// Performs any UI changes required after the parent drop-down is set.
    /// </summary>
    public void SetUserInterface() {
      this.BorderStyle = BorderStyle.None;
      // Anchoring to all four sides lets the list grow and shrink with the drop-down.
      this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    }

    /// <summary>
    /// Gets or sets the EventHandler to call when the popup should close.
    /// </summary>
    public ClosePickerHandler ClosePickerDelegate {
      get {
        return ClosePicker;
      }
      set {
        ClosePicker = value;
      }
    }

    /// <summary>
    /// Gets or sets the human-readable text for the time selected.
    /// </summary>
    public string DisplayText {
      get {
        return displayText;
      }
      set {
        // Every assignment raises PropertyChanged, even with an unchanged value, so picking the
        // same time again still updates the picker.
        displayText = value;

        // Inform any observers that the DisplayText property has changed.
        OnPropertyChanged(new PropertyChangedEventArgs("DisplayText"));
      }
    }
    private ClosePickerHandler ClosePicker;
    private string displayText;

    #endregion

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(PropertyChangedEventArgs e) {
      if (PropertyChanged != null)
        PropertyChanged(this, e);
    }

    #endregion
  }
}
