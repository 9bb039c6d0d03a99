using System;
using System.Windows.Forms;

namespace EldeTec {
  /// <summary>
  /// Hosts a TimePickerPopup as its drop-down and turns typed text into a short time or "None".
  /// </summary>
  public class TimePicker : PickerControl {

    #region Constructor

    public TimePicker() {
      InitializeComponent();
    }

    #endregion

    #region Properties

    public new string SelectedText {
      get {
        return base.SelectedText;
      }
      set {
        base.SelectedText = value;
      }
    }

    #endregion

    #region Initialization

    private TimePickerPopup myPopup;

    private void InitializeComponent() {

      // Create the drop-down window and attach it to the PickerControl.
      this.Content = new TimePickerPopup();
      myPopup      = this.Content as TimePickerPopup;

      // Provide the popup window with a reference to this PickerControl.
      myPopup.Picker = this;

      // Perform standard PickerControl initialization.
      Initialize();

      // Monitor events that occur within the drop-down window.
      myPopup.PropertyChanged += TimePickerPopup_PropertyChanged;
      TextBox.Validating      += TextBox_Validating;
      TextBox.KeyDown += TextBox_KeyDown;
      myPopup.Cancelled   += myPopup_Cancelled;
      myPopup.TimePicked  += myPopup_TimePicked;

    }

    private void myPopup_TimePicked(object sender, EventArgs e) {
      this.popup.Hide();
    }

    private void myPopup_Cancelled(object sender, EventArgs e) {
      this.popup.Hide();
    }

    /// <summary>
    /// Tweak the Up and Down arrows to navigate the time list by half hours.
    /// </summary>
    private void TextBox_KeyDown(object sender, KeyEventArgs e) {

      // Handle standard up and down arrows.
      switch (e.KeyCode) {
        // Alt+Up and Alt+Down open or close the list, while the plain arrows step the time.
        case Keys.Up: {
          if (e.Alt) {
            TogglePopup();
            break;
          }
          DateTime dt;
          // Text that is not a time, such as "None", jumps to the current hour on the hour instead
          // of stepping, e.g. 2:47 PM gives 2:00 PM.
          if (!DateTime.TryParse(TextBox.Text, out dt)) {
            var span = new TimeSpan(DateTime.Now.Hour, 0, 0);
            dt = DateTime.MinValue + span;
            TextBox.Text = dt.ToShortTimeString();
            break;
          }
          // A parsed time-only string carries today's date, so 12:00 AM steps back to 11:30 PM
          // rather than running below the minimum date.
          dt = dt.AddMinutes(-30);
          TextBox.Text = dt.ToShortTimeString();
          break;
        }
        case Keys.Down: {
          if (e.Alt) {
            TogglePopup();
            break;
          }
          DateTime dt;
          if (!DateTime.TryParse(TextBox.Text, out dt)) {
            var span = new TimeSpan(DateTime.Now.Hour, 0, 0);
            dt = DateTime.MinValue + span;
            TextBox.Text = dt.ToShortTimeString();
            break;
          }
          dt = dt.AddMinutes(30);
          TextBox.Text = dt.ToShortTimeString();
          break;
        }
      }
    }

    /// <summary>
    /// Make sure that the entered text can be converted to a valid time.
    /// </summary>
    private void TextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e) {

      DateTime dt;
      if (!DateTime.TryParse(TextBox.Text, out dt)) {
        int x;
        // Bare digits are read as HHMM, e.g. 930 gives 9:30 AM and 0 gives 12:00 AM.
        if (int.TryParse(TextBox.Text, out x) && x >= 0 && x <= 2359 && x % 100 < 60) {
          int hour   = x / 100; // 245 / 100 = 2.
          int minute = x - (hour * 100); // 245 - 200 = 45.
          dt = DateTime.Today + new TimeSpan(hour, minute, 0);
          TextBox.Text = dt.ToShortTimeString();
        }
        else { 
          // Text that is neither a time nor an HHMM number, such as 2400 or 1275, is replaced
          // with "None".
          TextBox.Text = "None";
        }
      }
      else {
        TextBox.Text = dt.ToShortTimeString();
      }

      // Update the PickerControl's internal value and SelectedText property.
      this.SelectedText = TextBox.Text;
    }

    /// <summary>
    /// At load-time set the clock icon.
    /// </summary>
    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      this.Image = Properties.Resources.Clock_256;
    }

    private void TimePickerPopup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Only changes from the hosted popup are copied into SelectedText.
      if (sender == this.Content)
        this.SelectedText = myPopup.DisplayText;
    }

    #endregion
  }
}
