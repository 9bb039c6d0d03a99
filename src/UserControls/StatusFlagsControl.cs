/*
 * Shows three image toggles for the completed, starred and next-action flags. A click flips the
 * flag through its property, whose setter swaps the button image, and marks the matching
 * Has...Changed flag. Completed and next-action clicks also raise CompletedChanged or NextChanged.
 * Setting the properties from code changes only the image, not the change flags or the events.
 * OnLayout lines the buttons up from the left at the icon size plus 5 pixels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EldeTec.UserControls
{
	public partial class StatusFlagsControl : UserControl, IDefault
	{
		public StatusFlagsControl()
		{
			InitializeComponent();

			_canComplete = true;

			completedButton.HighlightFocus = true;
			completedButton.ToolTip = "Completed";
			nextActionButton.ToolTip = "Next Action";
			starButton.ToolTip = "Starred";
		}

		#region Properties

		/// <summary>
		/// Each of these becomes true on the first click of its button and is not set back to false
		/// within this class.
		/// </summary>
		public Boolean HasCompletedChanged { get; private set; }
		public Boolean HasStarChanged { get; private set; }
		public Boolean HasNextChanged { get; private set; }
		
		/// <summary>
		/// Setting this to false hides the completed button, so layout moves the star to the left
		/// edge; setting it to true again does not show the button.
		/// </summary>
		public Boolean CanComplete
		{
			get { return _canComplete; }
			set
			{
				_canComplete = value;

				if (!_canComplete)
					completedButton.Visible = false;
			}
		}

		public Boolean Completed
		{
			get { return _completed; }
			set
			{
				_completed = value;
				completedButton.Image = value ? Properties.Resources.Checked_Checkbox_256 : Properties.Resources.Unchecked_Checkbox_256;
			}
		}

		public Boolean Star
		{
			get { return _star; }
			set
			{
				_star = value;
				starButton.Image = value ? Properties.Resources.Star_Filled_256 : Properties.Resources.Star_Grey_256;
			}
		}

		public Boolean Next
		{
			get { return _next; }
			set
			{
				_next = value;
				nextActionButton.Image = value ? Properties.Resources.Arrow_256 : Properties.Resources.Arrow_Grey_256;
			}
		}
		#endregion

		#region Callbacks

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The completed and star handlers are attached here at load, while nextActionButton's
			// handler is attached in InitializeComponent.
			completedButton.Click += new EventHandler(completedButton_Click);
			starButton.Click += new EventHandler(starButton_Click);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			Size margin = new Size(5, 5);

			// Example: a 32 by 32 App.IconSize gives 37 by 37 buttons at left 10, 67 and 124, and
			// with zero margins the height is 37; an empty App.IconSize gives 5 by 5 buttons.
			completedButton.Size = starButton.Size = nextActionButton.Size = App.IconSize + margin;
			
			completedButton.Left = 10;
			starButton.Left = completedButton.Visible ? completedButton.Right + 20 : 10;
			nextActionButton.Left = starButton.Right + 20;

			completedButton.Top = completedButton.Margin.Top;
			starButton.Top = starButton.Margin.Top;
			nextActionButton.Top = nextActionButton.Margin.Top;

			Height = nextActionButton.Height + nextActionButton.Margin.Vertical;
		}

		private void completedButton_Click(object sender, EventArgs e)
		{
			Completed = !Completed;
			HasCompletedChanged = true;
			OnCompletedChanged();
		}

		private void starButton_Click(object sender, EventArgs e)
		{
			// The star click records the change but raises no event.
			Star = !Star;
			HasStarChanged = true;
		}

		private void nextActionButton_Click(object sender, EventArgs e)
		{
			Next = !Next;
			HasNextChanged = true;
			OnNextChanged();
		}

		#endregion

		#region Events

		public event EventHandler CompletedChanged;
		public void OnCompletedChanged()
		{
			if (CompletedChanged != null)
				CompletedChanged(this, EventArgs.Empty);
		}

		public event EventHandler NextChanged;
		public void OnNextChanged()
		{
			if (NextChanged != null)
				NextChanged(this, EventArgs.Empty);
		}

		#endregion

		private bool _completed;
		private bool _star;
		private bool _next;
		private bool _canComplete;

  #region ContractMember

		#region IDefault Members
		/// <summary>
		/// Reports false whatever the flag values are.
		/// </summary>
		public bool IsDefault
		{
			get { return false; }
		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.completedButton = new EldeTec.UserControls.MyImageButton();
			this.starButton = new EldeTec.UserControls.MyImageButton();
			this.nextActionButton = new EldeTec.UserControls.MyImageButton();
			this.SuspendLayout();
			// 
			// completedButton
			// 
			this.completedButton.HighlightFocus = false;
			this.completedButton.Image = global::EldeTec.Properties.Resources.Unchecked_Checkbox_256;
			this.completedButton.Location = new System.Drawing.Point(4, 5);
			this.completedButton.Margin = new System.Windows.Forms.Padding(0);
			this.completedButton.Name = "completedButton";
			this.completedButton.Size = new System.Drawing.Size(75, 77);
			this.completedButton.TabIndex = 0;
			// 
			// starButton
			// 
			this.starButton.HighlightFocus = false;
			this.starButton.Image = global::EldeTec.Properties.Resources.Star_Grey_256;
			this.starButton.Location = new System.Drawing.Point(90, 5);
			this.starButton.Margin = new System.Windows.Forms.Padding(0);
			this.starButton.Name = "starButton";
			this.starButton.Size = new System.Drawing.Size(75, 77);
			this.starButton.TabIndex = 1;
			// 
			// nextActionButton
			// 
			this.nextActionButton.HighlightFocus = false;
			this.nextActionButton.Image = global::EldeTec.Properties.Resources.Arrow_Grey_256;
			this.nextActionButton.Location = new System.Drawing.Point(175, 5);
			this.nextActionButton.Margin = new System.Windows.Forms.Padding(0);
			this.nextActionButton.Name = "nextActionButton";
			this.nextActionButton.Size = new System.Drawing.Size(75, 77);
			this.nextActionButton.TabIndex = 2;
			this.nextActionButton.Click += new System.EventHandler(this.nextActionButton_Click);
			// 
			// StatusFlagsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.nextActionButton);
			this.Controls.Add(this.starButton);
			this.Controls.Add(this.completedButton);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "StatusFlagsControl";
			this.Size = new System.Drawing.Size(272, 92);
			this.ResumeLayout(false);

		}

		#endregion
		private MyImageButton completedButton;
		private MyImageButton starButton;
		private MyImageButton nextActionButton;

  #endregion

	}
}
