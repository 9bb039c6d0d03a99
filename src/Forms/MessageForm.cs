/*
 * Shows a modal message dialog with up to three buttons and returns either a standard DialogResult
 * or the text of the custom label that was clicked. Each static Show overload fills the protected
 * fields on a new form and calls ShowDialog. OnLoad then reads those fields to copy the message,
 * set the Enter and Escape buttons, pick the icon and relabel or hide buttons. OnLayout places the
 * buttons below whichever of label or icon reaches lower and sizes the client area around them.
 * The click handlers turn the pressed button into a DialogResult, using the same Buttons or
 * ButtonLabels choice, and setting it closes the modal form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.Forms
{
	public partial class MessageForm : Form
	{
		public string Message { get; set; }

		protected MessageBoxButtons Buttons;
		protected MessageBoxIcon MessageBoxIcon;
		protected string[] ButtonLabels;
		protected bool IsUsingLabels;
		protected string CustomResult;

		public MessageForm()
		{
			// The spacer is created before the designer controls and added after them, 20 pixels
			// high at its default location.
			Label spacer = new Label();
			InitializeComponent();
			spacer.Height = 20;
			Controls.Add(spacer);
		}

		/// <summary>
		/// Displays the message in a modal dialog
		/// </summary>
		public static DialogResult Show(string message, string caption = "EldeTec", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, bool topMost = false)
		{
			// The fields must be set before ShowDialog because OnLoad reads them; the using block
			// disposes the form once the dialog returns.
			using (MessageForm form = new MessageForm())
			{
				form.Message = message;
				form.Text = caption;
				form.Buttons = buttons;
				form.IsUsingLabels = false;
				form.MessageBoxIcon = icon;
				form.TopMost = topMost;
				return form.ShowDialog();
			}
		}

		/// <summary>
		/// With custom labels every button closes the dialog with DialogResult.OK, so the caller
		/// reads the answer from the returned label text instead.
		/// </summary>
		public static string Show(string message, string caption, string[] buttonLabels, MessageBoxIcon icon = MessageBoxIcon.None)
		{
			using (MessageForm form = new MessageForm())
			{
				form.Message = message;
				form.Text = caption;
				form.ButtonLabels = buttonLabels;
				form.IsUsingLabels = true;
				form.MessageBoxIcon = icon;
				form.ShowDialog();

				return form.CustomResult;
			}
		}

		/// <summary>
		/// Called from OnLoad after the default accept and cancel buttons are set, so the cases
		/// here can replace CancelButton.
		/// </summary>
		private void LoadButtons()
		{
			if (!IsUsingLabels)
			{
				switch (Buttons)
				{
					case MessageBoxButtons.AbortRetryIgnore:
						okButton.Text = "Abort";
						cancelButton.Text = "Retry";
						cancelButton2.Text = "Ignore";
						// None of the three cancels, so Escape does not answer Retry.
						CancelButton = null;
						break;
					case MessageBoxButtons.OK:
						cancelButton.Visible = false;
						cancelButton2.Visible = false;
						break;
					case MessageBoxButtons.OKCancel:
						cancelButton2.Visible = false;
						break;
					case MessageBoxButtons.RetryCancel:
						okButton.Text = "Retry";
						cancelButton2.Visible = false;
						break;
					case MessageBoxButtons.YesNo:
						okButton.Text = "Yes";
						cancelButton.Text = "No";
						cancelButton2.Visible = false;
						break;
					case MessageBoxButtons.YesNoCancel:
						okButton.Text = "Yes";
						cancelButton.Text = "No";
						cancelButton2.Visible = true;
						CancelButton = cancelButton2;
						break;
				}
			}
			else
			{
				// Labels map to buttons in order: an empty array gives a single OK button, one to
				// three labels fill that many buttons, and any labels after the third get no
				// button.
				switch (ButtonLabels.Length)
				{
					case 0:
						cancelButton.Visible = false;
						cancelButton2.Visible = false;
						okButton.Text = "OK";
						break;
					case 1:
						cancelButton.Visible = false;
						cancelButton2.Visible = false;
						okButton.Text = ButtonLabels[0];
						break;
					case 2:
						cancelButton.Visible = true;
						cancelButton2.Visible = false;
						okButton.Text = ButtonLabels[0];
						cancelButton.Text = ButtonLabels[1];
						break;
					case 3:
						cancelButton.Visible = true;
						cancelButton2.Visible = true;
						okButton.Text = ButtonLabels[0];
						cancelButton.Text = ButtonLabels[1];
						cancelButton2.Text = ButtonLabels[2];
						break;
					default:
						cancelButton.Visible = true;
						cancelButton2.Visible = true;
						okButton.Text = ButtonLabels[0];
						cancelButton.Text = ButtonLabels[1];
						cancelButton2.Text = ButtonLabels[2];
						break;
				}
			}
		}

		private void LoadIcon()
		{
			// Error, Warning and Information are aliases of Hand, Exclamation and Asterisk, so
			// they fall into the same cases; None, Question and unlisted values keep the image set
			// in InitializeComponent.
			switch (MessageBoxIcon)
			{
				case MessageBoxIcon.None:
					break;
				case MessageBoxIcon.Hand:
					icon.Image = global::EldeTec.Properties.Resources.ErrorX_256;
					break;
				case MessageBoxIcon.Question:
					break;
				case MessageBoxIcon.Exclamation:
					icon.Image = global::EldeTec.Properties.Resources.Error_256;
					break;
				case MessageBoxIcon.Asterisk:
					icon.Image = global::EldeTec.Properties.Resources.Info_256;
					break;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The width is two thirds of the working area of the screen holding the form; OnLayout
			// also sets ClientSize each time layout runs.
			Rectangle bounds = Screen.FromControl(this).WorkingArea;
			Width = bounds.Width * 2 / 3;

			App.SetFontsIn(this, App.Font, null);
			label.Text = Message;

			// These are the defaults for Enter and Escape; LoadButtons runs next and changes
			// CancelButton for some button sets.
			AcceptButton = okButton;
			CancelButton = cancelButton;

			ActiveControl = okButton;

			LoadIcon();
			LoadButtons();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Example: a label bottom of 66 and an icon bottom of 162 put the buttons at top 212;
			// with a font height of 20 each button is 40 high, so the client height is 212 + 40 +
			// 50 = 302.
			okButton.Height = cancelButton.Height = FontHeight + 20;
			int maxBottom = label.Bottom > icon.Bottom ? label.Bottom : icon.Bottom;

			maxBottom += 50;

			okButton.Top = cancelButton.Top = maxBottom;
			okButton.Left = icon.Left;

			// cancelButton is positioned even when it is hidden, so its right edge still counts
			// toward the width.
			cancelButton.Left = okButton.Right + 10;
			int maxRight = cancelButton.Right;

			if (cancelButton2.Visible)
			{
				cancelButton2.Height = okButton.Height;
				cancelButton2.Top = okButton.Top;
				cancelButton2.Left = cancelButton.Right + 10;

				maxRight = cancelButton2.Right;
			}

			int height = maxBottom + okButton.Height + 50;
			// Example with the designer sizes: ok spans 34 to 160, cancel 170 to 296 and
			// cancelButton2 306 to 434; a label ending at 276 gives a width of 434 + 50 = 484.
			int width = label.Right > maxRight ? label.Right : maxRight;

			width += 50;

			ClientSize = new Size(width, height);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (IsUsingLabels)
			{
				// With an empty label array the text comes from okButton, which LoadButtons set to
				// OK.
				CustomResult = ButtonLabels.Length > 0 ? ButtonLabels[0] : okButton.Text;
				DialogResult = DialogResult.OK;
			}
			else
			{
				switch (Buttons)
				{
					case MessageBoxButtons.OK:
					case MessageBoxButtons.OKCancel:
						DialogResult = DialogResult.OK;
						break;
					case MessageBoxButtons.YesNoCancel:
					case MessageBoxButtons.YesNo:
						DialogResult = DialogResult.Yes;
						break;
					case MessageBoxButtons.RetryCancel:
						DialogResult = DialogResult.Retry;
						break;
					case MessageBoxButtons.AbortRetryIgnore:
						DialogResult = DialogResult.Abort;
						break;
					default:
						DialogResult = DialogResult.OK;
						break;
				}
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (IsUsingLabels)
			{
				CustomResult = ButtonLabels[1];
				DialogResult = DialogResult.OK;
			}
			else
			{
				// The second button answers Cancel, or No, or Retry for AbortRetryIgnore, which
				// matches the text LoadButtons gave it.
				switch (Buttons)
				{
					case MessageBoxButtons.OK:
					case MessageBoxButtons.OKCancel:
					case MessageBoxButtons.RetryCancel:
						DialogResult = DialogResult.Cancel;
						break;
					case MessageBoxButtons.YesNoCancel:
					case MessageBoxButtons.YesNo:
						DialogResult = DialogResult.No;
						break;
					case MessageBoxButtons.AbortRetryIgnore:
						DialogResult = DialogResult.Retry;
						break;
					default:
						DialogResult = DialogResult.Cancel;
						break;
				}
			}
		}

		private void cancelButton2_Click(object sender, EventArgs e)
		{
			if (IsUsingLabels)
			{
				CustomResult = ButtonLabels[2];
				DialogResult = DialogResult.OK;
			}
			else
			{
				// In the standard overload the third button maps to Cancel, or to Ignore for
				// AbortRetryIgnore; LoadButtons shows it only for these two sets.
				DialogResult = Buttons == MessageBoxButtons.AbortRetryIgnore ? DialogResult.Ignore : DialogResult.Cancel;
			}
		}
	}
}
