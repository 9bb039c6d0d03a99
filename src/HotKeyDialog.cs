using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EldeTec
{
    public partial class HotKeyDialog : Form
    {
        /// <summary>
        /// Bit values match the Win32 MOD_ALT, MOD_CONTROL, MOD_SHIFT and MOD_WIN flags, so a
        /// combination is a plain OR, e.g. Ctrl+Alt is 0x3.
        /// </summary>
        public enum HotKeyModifiers : int
        {
            None = 0x0,
            Alt = 0x1,
            Control = 0x2,
            Shift = 0x4,
            Win = 0x8
        }

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(Keys uCode, UInt32 uMapType);

        #region Member vars

        private string openKeyDisplay;
        private bool ignoreChanges;
        private string newKeyDisplay;
        private int openModifiers;
        private int newModifiers;
        private Keys openKeycode;
        private Keys newKeycode;

        private const uint MAPVK_VK_TO_VSC = 0x00;
        private const uint MAPVK_VSC_TO_VK = 0x01;
        private const uint MAPVK_VK_TO_CHAR = 0x02;
        private const uint MAPVK_VSC_TO_VK_EX = 0x03;
        private const uint MAPVK_VK_TO_VSC_EX = 0x04;

        #endregion

        #region Accessors

        public string OpenKeyDisplay
        {
            get { return openKeyDisplay; }
            set { openKeyDisplay = value; }
        }

        public string NewKeyDisplay
        {
            get { return newKeyDisplay; }
            set { newKeyDisplay = value; }
        }

        public int OpenModifiers
        {
            get { return openModifiers; }
            set { openModifiers = value; }
        }

        public int NewModifiers
        {
            get { return newModifiers; }
            set { newModifiers = value; }
        }

        public Keys OpenKeycode
        {
            get { return openKeycode; }
            set { openKeycode = value; }
        }

        public Keys NewKeycode
        {
            get { return newKeycode; }
            set { newKeycode = value; }
        }

        #endregion

        /// <summary>
        /// The dialog edits copies of the saved hot keys; the caller reads the accessors after OK,
        /// and nothing here writes back to App.Settings.
        /// </summary>
        public HotKeyDialog()
        {
            InitializeComponent();

            openKeyDisplay = App.Settings.OpenHotKeyDisplay;
            openModifiers = App.Settings.OpenHotKeyMods;
            openKeycode = App.Settings.OpenHotKeyCode;

            newKeyDisplay = App.Settings.NewHotKeyDisplay;
            newModifiers = App.Settings.NewHotKeyMods;
            newKeycode = App.Settings.NewHotKeyCode;
        }

        /// <summary>
        /// True when any bit of mod is present, e.g. 0x6 with Shift (0x4).
        /// </summary>
        private Boolean IsModifierSet(int modifiers, HotKeyModifiers mod)
        {
            return ((modifiers & (int)mod) == 0) ? false : true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            App.SetFontsIn(this, App.Font, null);

            // Setting Checked fires the CheckedChanged handlers, which would rewrite the text box
            // and recompute the modifiers from a half-updated set of boxes, so they are muted
            // until all boxes are set.
            ignoreChanges = true;

            openWinCheckbox.Checked = IsModifierSet(openModifiers, HotKeyModifiers.Win);
            openCtrlCheckbox.Checked = IsModifierSet(openModifiers, HotKeyModifiers.Control);
            openAltCheckbox.Checked = IsModifierSet(openModifiers, HotKeyModifiers.Alt);
            openShiftCheckbox.Checked = IsModifierSet(openModifiers, HotKeyModifiers.Shift);
            // The checkboxes must be set first, because OpenModsToString builds its prefix from
            // them rather than from openModifiers.
            openKeyTextbox.Text = OpenModsToString() + openKeyDisplay;

            newWinCheckbox.Checked = IsModifierSet(newModifiers, HotKeyModifiers.Win);
            newCtrlCheckbox.Checked = IsModifierSet(newModifiers, HotKeyModifiers.Control);
            newAltCheckbox.Checked = IsModifierSet(newModifiers, HotKeyModifiers.Alt);
            newShiftCheckbox.Checked = IsModifierSet(newModifiers, HotKeyModifiers.Shift);
            newKeyTextbox.Text = NewModsToString() + newKeyDisplay;

            ignoreChanges = false;
        }

        ///<summary>
        ///  This occurs rarely, but it can occur when the user uses Ctrl+Z and backspace
        ///  and it's the first keypress in the textbox
        ///</summary>
        private void openKeyTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            Trace.WriteLine("KeyChar = " + e.KeyChar);
            // Control characters below 32 (backspace, Ctrl+Z) are ignored. This only fills the
            // display text; openKeycode keeps its earlier value.
            if ((e.KeyChar >= (char)32) && string.IsNullOrEmpty(openKeyDisplay))
            {
                openKeyDisplay = e.KeyChar.ToString();
                if (openKeyDisplay.Length > 0)
                    openKeyTextbox.Text = OpenModsToString() + openKeyDisplay;
            }
        }

        ///<summary>
        ///  This occurs rarely, but it can occur when the user uses Ctrl+Z and backspace
        ///  and it's the first keypress in the textbox
        ///</summary>
        private void newKeyTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            Trace.WriteLine("KeyChar = " + e.KeyChar);
            if ((e.KeyChar >= (char)32) && string.IsNullOrEmpty(newKeyDisplay))
            {
                newKeyDisplay = e.KeyChar.ToString();
                if (newKeyDisplay.Length > 0)
                    newKeyTextbox.Text = NewModsToString() + newKeyDisplay;
            }
        }

        ///<summary>
        ///  Things are handled ok here.  It always passes the value to the debugger
        ///  but 'e' values are all preset.
        ///</summary>
        private void newKeyTextbox_PreviewKeyDown(Object sender, PreviewKeyDownEventArgs e)
        {
            Trace.WriteLine("KeyCode = " + e.KeyCode.ToString() + ", KeyData = " + e.KeyData + ", KeyValue = " + e.KeyValue + ", IsInputKey = " + e.IsInputKey);

            //  This isn't needed in this program, but this case 
            //  ALWAYS occurs when the user presses 'Tab'.
            //	We want the dialog to handle the 'tab' key like it 
            //  normally does.
            //
            if (e.KeyCode == Keys.Tab)
                return;

            //  Catch the 'Return' key that occurs sometimes as the 
            //  first key pressed and make it act like the 'Okay' button
            //  was pressed.
            //
            if ((e.KeyCode == Keys.Return) && (e.Modifiers == 0))
            {
                // A bare Return closes the dialog as OK, so Return can only be chosen with a
                // modifier.
                Accept();
                return;
            }

            //  Catch the 'Escape' key that occurs sometimes and make it
            //  act like the 'Cancel' button was pressed
            //
            if (e.KeyCode == Keys.Escape)
            {
                // With a modifier held, Escape is kept as an input key so it is captured as a hot
                // key instead of triggering the form's CancelButton.
                e.IsInputKey = true;
                if (e.Modifiers == 0)
                {
                    Cancel();
                    return;
                }
            }

            //  Gather the modifiers...
            newKeyTextbox.Text = "";
            // The box has already been cleared, so pressing a lone modifier leaves it blank and
            // keeps the stored key until a non-modifier key arrives.
            if ((e.KeyValue != 252) &&
                    (e.KeyCode != Keys.ControlKey) &&
                    (e.KeyCode != Keys.Menu) &&
                    (e.KeyCode != Keys.ShiftKey))
            {
                newKeyDisplay = KeyCodeToString(e.KeyCode);
                newKeycode = e.KeyCode;

                newCtrlCheckbox.Checked = e.Control;
                newAltCheckbox.Checked = e.Alt;
                newShiftCheckbox.Checked = e.Shift;
                newWinCheckbox.Checked = (e.Modifiers == Keys.LWin);
                // The HotKeyModifiers bits, as the boxes now show them.
                newModifiers = NewChecksToModKeys();

                if (!string.IsNullOrEmpty(newKeyDisplay))
                    newKeyTextbox.Text = NewModsToString() + newKeyDisplay;
                else
                    newKeyTextbox.Text = "";
            }
        }

        ///<summary>
        ///  Things are handled ok here.  It always passes the value to the debugger
        ///  but 'e' values are all preset.
        ///</summary>
        private void openKeyTextbox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("KeyCode = " + e.KeyCode.ToString() + ", KeyData = " + e.KeyData + ", KeyValue = " + e.KeyValue + ", IsInputKey = " + e.IsInputKey);

            //  This isn't needed in this program, but this case 
            //  ALWAYS occurs when the user presses 'Tab'.
            //	We want the dialog to handle the 'tab' key like it 
            //  normally does.
            //
            if (e.KeyCode == Keys.Tab)
                return;

            //  Catch the 'Return' key that occurs sometimes as the 
            //  first key pressed and make it act like the 'Okay' button
            //  was pressed.
            //
            if ((e.KeyCode == Keys.Return) && (e.Modifiers == 0))
            {
                Accept();
                return;
            }

            //  Catch the 'Escape' key that occurs sometimes and make it
            //  act like the 'Cancel' button was pressed
            //
            if (e.KeyCode == Keys.Escape)
            {
                e.IsInputKey = true;
                if (e.Modifiers == 0)
                {
                    Cancel();
                    return;
                }
            }

            //  Gather the modifiers...
            openKeyTextbox.Text = "";
            // Unlike the new-task box, LWin is skipped here and the Win box is cleared on every
            // capture, so Win is set for this key only through its checkbox.
            if ((e.KeyValue != 252) &&
                    (e.KeyCode != Keys.ControlKey) &&
                    (e.KeyCode != Keys.Menu) &&
                    (e.KeyCode != Keys.ShiftKey) &&
                    (e.KeyCode != Keys.LWin))
            {
                openKeyDisplay = KeyCodeToString(e.KeyCode);
                openKeycode = e.KeyCode;

                openCtrlCheckbox.Checked = e.Control;
                openAltCheckbox.Checked = e.Alt;
                openShiftCheckbox.Checked = e.Shift;
                openWinCheckbox.Checked = false;
                openModifiers = OpenChecksToModKeys();

                if (!string.IsNullOrEmpty(openKeyDisplay))
                    openKeyTextbox.Text = OpenModsToString() + openKeyDisplay;
                else
                    openKeyTextbox.Text = "";
            }
        }

        /// <summary>
        /// Prefix order is always Win, Ctrl, Alt, Shift; with Ctrl and Alt checked and key "T" the
        /// box shows "Ctrl+Alt+T".
        /// </summary>
        private string OpenModsToString()
        {
            StringBuilder modsB = new StringBuilder();

            if (openWinCheckbox.Checked) modsB.Append("Win+");
            if (openCtrlCheckbox.Checked) modsB.Append("Ctrl+");
            if (openAltCheckbox.Checked) modsB.Append("Alt+");
            if (openShiftCheckbox.Checked) modsB.Append("Shift+");

            return modsB.ToString();
        }

        private int OpenChecksToModKeys()
        {
            int mods = 0;

            if (openWinCheckbox.Checked) mods |= (int)HotKeyModifiers.Win;
            if (openCtrlCheckbox.Checked) mods |= (int)HotKeyModifiers.Control;
            if (openAltCheckbox.Checked) mods |= (int)HotKeyModifiers.Alt;
            if (openShiftCheckbox.Checked) mods |= (int)HotKeyModifiers.Shift;

            return mods;
        }

        private int NewChecksToModKeys()
        {
            int mods = 0;

            if (newWinCheckbox.Checked) mods |= (int)HotKeyModifiers.Win;
            if (newCtrlCheckbox.Checked) mods |= (int)HotKeyModifiers.Control;
            if (newAltCheckbox.Checked) mods |= (int)HotKeyModifiers.Alt;
            if (newShiftCheckbox.Checked) mods |= (int)HotKeyModifiers.Shift;

            return mods;
        }

        private string NewModsToString()
        {
            StringBuilder modsB = new StringBuilder();

            if (newWinCheckbox.Checked) modsB.Append("Win+");
            if (newCtrlCheckbox.Checked) modsB.Append("Ctrl+");
            if (newAltCheckbox.Checked) modsB.Append("Alt+");
            if (newShiftCheckbox.Checked) modsB.Append("Shift+");

            return modsB.ToString();
        }

        private string KeyCodeToString(Keys k)
        {
            // These are returned by name before the layout lookup below, which would turn them
            // into control characters.
            if ((k == Keys.Back) || (k == Keys.Return))
                return k.ToString();

            //  Numbers.  They are the same number in ascii, yay!
            if ((k >= Keys.D0) && (k <= Keys.D9))
                return ((int)k - (int)Keys.D0).ToString();

            //  Letters.  Ascii, again!
            if ((k >= Keys.A) && (k <= Keys.Z))
                return k.ToString();

            //  PgUp, PgDn, End, Home, Left/Up/Right/Down
            if ((k >= Keys.PageUp) && (k <= Keys.Down))
                return k.ToString();

            //  Fxx
            if ((k >= Keys.F1) && (k <= Keys.F24))
                return k.ToString();

            //  Num pad keys
            if ((k >= Keys.NumPad0) && (k <= Keys.Divide))
                return k.ToString();

            //  Everything else...
            // Mono has no MapVirtualKey: the key's name stands in for its character there, as it
            // does for a key that has no character (0).
            try
            {
                uint c = MapVirtualKey(k, MAPVK_VK_TO_CHAR);
                return c != 0 ? ((char)c).ToString() : k.ToString();
            }
            catch (EntryPointNotFoundException)
            {
                return k.ToString();
            }
        }

        private void Accept()
        {
            // DialogResult is set before Close so ShowDialog returns OK and not Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void openCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;

            // With no key chosen the text is left alone, but the modifiers are still updated from
            // the boxes.
            if (openKeyDisplay.Length > 0)
                openKeyTextbox.Text = OpenModsToString() + openKeyDisplay;

            openModifiers = OpenChecksToModKeys();
        }

        private void newCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChanges)
                return;

            if (newKeyDisplay.Length > 0)
                newKeyTextbox.Text = NewModsToString() + newKeyDisplay;

            newModifiers = NewChecksToModKeys();
        }
    }
}
