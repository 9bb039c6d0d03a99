using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EldeTec
{
	public class PageSetupDlg : Form
	{
		private TaskListView _taskListView;
		private NotebookView _notebookView;

		private System.ComponentModel.IContainer components;

		private Panel orientationPanel;
		private Panel fontPanel;
		private Panel contentPanel;

		private RadioButton taskListRadio;
		private RadioButton landscapeRadio;
		private RadioButton portraitRadio;
		private RadioButton taskDetailsRadio;

		private Button footerFontButton;
		private Button taskFontButton;
		private Button headerFontButton;
		private Label label6;
		private Label label4;
		private Label label5;
		private Button okButton;
		private Button cancelButton;
		private RadioButton footerRadio;
		private RadioButton taskRadio;
		private RadioButton headerRadio;

		public bool PrintListView
		{
			get;
			set;
		}

		public bool Landscape
		{
			get;
			set;
		}

		public Font HeaderFont
		{
			get;
			set;
		}

		public Font TaskFont
		{
			get;
			set;
		}

		public Font FooterFont
		{
			get;
			set;
		}

		private MyTextBox fontExample;
		private EldeTec.Forms.FontForm fontDialog;
		private Button columnsButton;

		public PageSetupDlg(TaskListView tlv, NotebookView nbv)
		{
			_taskListView = tlv;
			_notebookView = nbv;

			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			App.SetFontsIn(this, App.Font, null);

			//Mono draws a button's text only when a whole line fits 4 pixels inside its edges
			if (Type.GetType("Mono.Runtime") != null)
				foreach (Button button in new[] { okButton, cancelButton, columnsButton, headerFontButton, taskFontButton, footerFontButton })
					button.AutoSize = true;

			if (App.Settings.ShowNotebook)
			{
				taskListRadio.Text = "Note &List";
				taskDetailsRadio.Text = "Note &Details";
				taskRadio.Text = "&Note";
			}
			else
			{
				taskListRadio.Text = "Task &List";
				taskDetailsRadio.Text = "Task &Details";
				taskRadio.Text = "&Task";
			}

			landscapeRadio.Checked = Landscape;
			portraitRadio.Checked = !Landscape;

			taskDetailsRadio.Checked = !PrintListView;
			taskListRadio.Checked = PrintListView;

			if (TaskFont == null)
			{
				TaskFont = SystemFonts.DefaultFont;
			}

			if (HeaderFont == null)
			{
				HeaderFont = SystemFonts.DefaultFont;
			}

			if (FooterFont == null)
			{
				FooterFont = SystemFonts.DefaultFont;
			}

			ShowFont ();
		}

		private void ShowFont ()
		{
			if (headerRadio.Checked)
			{
				fontExample.Font = HeaderFont;
			}
			else if (taskRadio.Checked)
			{
				fontExample.Font = TaskFont;
			}
			else if (footerRadio.Checked)
			{
				fontExample.Font = FooterFont;
			}
		}

		private void headerRadio_CheckedChanged(object sender, EventArgs e)
		{
			ShowFont();
		}

		private void taskRadio_CheckedChanged(object sender, EventArgs e)
		{
			ShowFont ();
		}

		private void footerRadio_CheckedChanged(object sender, EventArgs e)
		{
			ShowFont();
		}

		private void headerFontButton_Click(object sender, EventArgs e)
		{
			fontDialog.SelectedFont = HeaderFont;

			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				HeaderFont = fontDialog.SelectedFont;
				headerRadio.Checked = true;
				ShowFont ();
			}
		}

		private void taskFontButton_Click(object sender, EventArgs e)
		{
			fontDialog.SelectedFont = TaskFont;

			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				TaskFont = fontDialog.SelectedFont;
				taskRadio.Checked = true;
				ShowFont ();
			}
		}

		private void footerFontButton_Click(object sender, EventArgs e)
		{
			fontDialog.SelectedFont = FooterFont;

			if (fontDialog.ShowDialog() == DialogResult.OK)
			{
				FooterFont = fontDialog.SelectedFont;
				footerRadio.Checked = true;
				ShowFont ();
			}
		}

		private void portraitRadio_CheckedChanged(object sender, EventArgs e)
		{
			Landscape = !portraitRadio.Checked;
		}

		private void landscapeRadio_CheckedChanged(object sender, EventArgs e)
		{
			Landscape = !portraitRadio.Checked;
		}

		private void taskListRadio_CheckedChanged(object sender, EventArgs e)
		{
			PrintListView = taskListRadio.Checked;
			columnsButton.Enabled = taskListRadio.Checked;
		}

		private void taskDetailsRadio_CheckedChanged(object sender, EventArgs e)
		{
			PrintListView = taskListRadio.Checked;
			columnsButton.Enabled = taskListRadio.Checked;
		}

		private void columnsButton_Click(object sender, EventArgs e)
		{
			DataGridViewColumnCollection columns;
			bool[] visibilities = new bool[0];
			if (App.Settings.ShowNotebook)
			{
				if (_notebookView == null) return;
				columns = _notebookView.Columns;
				visibilities = App.Settings.NoteColumnPrintVisibilities;
			}
			else
			{
				if (_taskListView == null) return;
				columns = _taskListView.Columns;
				visibilities = App.Settings.ColumnPrintVisibilities;
			}

			using (var picker = new EldeTec.Forms.ColumnPickerForm(columns, visibilities))
			{
				if (picker.ShowDialog() == DialogResult.OK)
				{
					if (App.Settings.ShowNotebook)
						App.Settings.NoteColumnPrintVisibilities = picker.SelectedColumns;
					else
						App.Settings.ColumnPrintVisibilities = picker.SelectedColumns;

					App.Settings.Save();
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				fontDialog.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSetupDlg));
			this.orientationPanel = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.landscapeRadio = new System.Windows.Forms.RadioButton();
			this.portraitRadio = new System.Windows.Forms.RadioButton();
			this.fontPanel = new System.Windows.Forms.Panel();
			this.fontExample = new EldeTec.MyTextBox();
			this.footerRadio = new System.Windows.Forms.RadioButton();
			this.taskRadio = new System.Windows.Forms.RadioButton();
			this.headerRadio = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.footerFontButton = new System.Windows.Forms.Button();
			this.taskFontButton = new System.Windows.Forms.Button();
			this.headerFontButton = new System.Windows.Forms.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.taskDetailsRadio = new System.Windows.Forms.RadioButton();
			this.taskListRadio = new System.Windows.Forms.RadioButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.fontDialog = new EldeTec.Forms.FontForm();
			this.columnsButton = new System.Windows.Forms.Button();
			this.orientationPanel.SuspendLayout();
			this.fontPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// orientationPanel
			// 
			this.orientationPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.orientationPanel.Controls.Add(this.label6);
			this.orientationPanel.Controls.Add(this.landscapeRadio);
			this.orientationPanel.Controls.Add(this.portraitRadio);
			this.orientationPanel.Location = new System.Drawing.Point(609, 19);
			this.orientationPanel.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.orientationPanel.Name = "orientationPanel";
			this.orientationPanel.Size = new System.Drawing.Size(328, 232);
			this.orientationPanel.TabIndex = 1;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label6.Location = new System.Drawing.Point(23, 15);
			this.label6.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(208, 44);
			this.label6.TabIndex = 0;
			this.label6.Text = "Orientation";
			// 
			// landscapeRadio
			// 
			this.landscapeRadio.AutoSize = true;
			this.landscapeRadio.Location = new System.Drawing.Point(31, 150);
			this.landscapeRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.landscapeRadio.Name = "landscapeRadio";
			this.landscapeRadio.Size = new System.Drawing.Size(240, 46);
			this.landscapeRadio.TabIndex = 2;
			this.landscapeRadio.Text = "&Landscape";
			this.landscapeRadio.UseVisualStyleBackColor = true;
			this.landscapeRadio.CheckedChanged += new System.EventHandler(this.landscapeRadio_CheckedChanged);
			// 
			// portraitRadio
			// 
			this.portraitRadio.AutoSize = true;
			this.portraitRadio.Checked = true;
			this.portraitRadio.Location = new System.Drawing.Point(31, 84);
			this.portraitRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.portraitRadio.Name = "portraitRadio";
			this.portraitRadio.Size = new System.Drawing.Size(174, 46);
			this.portraitRadio.TabIndex = 1;
			this.portraitRadio.TabStop = true;
			this.portraitRadio.Text = "&Portrait";
			this.portraitRadio.UseVisualStyleBackColor = true;
			this.portraitRadio.CheckedChanged += new System.EventHandler(this.portraitRadio_CheckedChanged);
			// 
			// fontPanel
			// 
			this.fontPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.fontPanel.Controls.Add(this.fontExample);
			this.fontPanel.Controls.Add(this.footerRadio);
			this.fontPanel.Controls.Add(this.taskRadio);
			this.fontPanel.Controls.Add(this.headerRadio);
			this.fontPanel.Controls.Add(this.label4);
			this.fontPanel.Controls.Add(this.footerFontButton);
			this.fontPanel.Controls.Add(this.taskFontButton);
			this.fontPanel.Controls.Add(this.headerFontButton);
			this.fontPanel.Location = new System.Drawing.Point(21, 271);
			this.fontPanel.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.fontPanel.Name = "fontPanel";
			this.fontPanel.Size = new System.Drawing.Size(916, 327);
			this.fontPanel.TabIndex = 2;
			// 
			// fontExample
			// 
			this.fontExample.BackColor = System.Drawing.SystemColors.Window;
			this.fontExample.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.fontExample.Location = new System.Drawing.Point(532, 87);
			this.fontExample.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.fontExample.Multiline = true;
			this.fontExample.Name = "fontExample";
			this.fontExample.ReadOnly = true;
			this.fontExample.Size = new System.Drawing.Size(328, 178);
			this.fontExample.TabIndex = 3;
			this.fontExample.Text = "ABCDEFG abcdefg 123456";
			// 
			// footerRadio
			// 
			this.footerRadio.AutoSize = true;
			this.footerRadio.Location = new System.Drawing.Point(32, 219);
			this.footerRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.footerRadio.Name = "footerRadio";
			this.footerRadio.Size = new System.Drawing.Size(163, 46);
			this.footerRadio.TabIndex = 6;
			this.footerRadio.Text = "&Footer";
			this.footerRadio.UseVisualStyleBackColor = true;
			this.footerRadio.CheckedChanged += new System.EventHandler(this.footerRadio_CheckedChanged);
			// 
			// taskRadio
			// 
			this.taskRadio.AutoSize = true;
			this.taskRadio.Checked = true;
			this.taskRadio.Location = new System.Drawing.Point(32, 153);
			this.taskRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.taskRadio.Name = "taskRadio";
			this.taskRadio.Size = new System.Drawing.Size(137, 46);
			this.taskRadio.TabIndex = 4;
			this.taskRadio.TabStop = true;
			this.taskRadio.Text = "&Task";
			this.taskRadio.UseVisualStyleBackColor = true;
			this.taskRadio.CheckedChanged += new System.EventHandler(this.taskRadio_CheckedChanged);
			// 
			// headerRadio
			// 
			this.headerRadio.AutoSize = true;
			this.headerRadio.Location = new System.Drawing.Point(32, 87);
			this.headerRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.headerRadio.Name = "headerRadio";
			this.headerRadio.Size = new System.Drawing.Size(178, 46);
			this.headerRadio.TabIndex = 1;
			this.headerRadio.Text = "&Header";
			this.headerRadio.UseVisualStyleBackColor = true;
			this.headerRadio.CheckedChanged += new System.EventHandler(this.headerRadio_CheckedChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(24, 20);
			this.label4.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(115, 44);
			this.label4.TabIndex = 0;
			this.label4.Text = "Fonts";
			// 
			// footerFontButton
			// 
			this.footerFontButton.Location = new System.Drawing.Point(261, 219);
			this.footerFontButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.footerFontButton.Name = "footerFontButton";
			this.footerFontButton.Size = new System.Drawing.Size(233, 46);
			this.footerFontButton.TabIndex = 7;
			this.footerFontButton.Text = "Font...";
			this.footerFontButton.UseVisualStyleBackColor = true;
			this.footerFontButton.Click += new System.EventHandler(this.footerFontButton_Click);
			// 
			// taskFontButton
			// 
			this.taskFontButton.Location = new System.Drawing.Point(261, 153);
			this.taskFontButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.taskFontButton.Name = "taskFontButton";
			this.taskFontButton.Size = new System.Drawing.Size(233, 46);
			this.taskFontButton.TabIndex = 5;
			this.taskFontButton.Text = "Font...";
			this.taskFontButton.UseVisualStyleBackColor = true;
			this.taskFontButton.Click += new System.EventHandler(this.taskFontButton_Click);
			// 
			// headerFontButton
			// 
			this.headerFontButton.Location = new System.Drawing.Point(261, 87);
			this.headerFontButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.headerFontButton.Name = "headerFontButton";
			this.headerFontButton.Size = new System.Drawing.Size(233, 46);
			this.headerFontButton.TabIndex = 2;
			this.headerFontButton.Text = "Font...";
			this.headerFontButton.UseVisualStyleBackColor = true;
			this.headerFontButton.Click += new System.EventHandler(this.headerFontButton_Click);
			// 
			// contentPanel
			// 
			this.contentPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.contentPanel.Controls.Add(this.columnsButton);
			this.contentPanel.Controls.Add(this.label5);
			this.contentPanel.Controls.Add(this.taskDetailsRadio);
			this.contentPanel.Controls.Add(this.taskListRadio);
			this.contentPanel.Location = new System.Drawing.Point(18, 19);
			this.contentPanel.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(577, 232);
			this.contentPanel.TabIndex = 0;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label5.Location = new System.Drawing.Point(25, 15);
			this.label5.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(172, 44);
			this.label5.TabIndex = 0;
			this.label5.Text = "Contents";
			// 
			// taskDetailsRadio
			// 
			this.taskDetailsRadio.AutoSize = true;
			this.taskDetailsRadio.Location = new System.Drawing.Point(28, 150);
			this.taskDetailsRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.taskDetailsRadio.Name = "taskDetailsRadio";
			this.taskDetailsRadio.Size = new System.Drawing.Size(261, 46);
			this.taskDetailsRadio.TabIndex = 2;
			this.taskDetailsRadio.Text = "Task &Details";
			this.taskDetailsRadio.UseVisualStyleBackColor = true;
			this.taskDetailsRadio.CheckedChanged += new System.EventHandler(this.taskDetailsRadio_CheckedChanged);
			// 
			// taskListRadio
			// 
			this.taskListRadio.AutoSize = true;
			this.taskListRadio.Checked = true;
			this.taskListRadio.Location = new System.Drawing.Point(28, 84);
			this.taskListRadio.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.taskListRadio.Name = "taskListRadio";
			this.taskListRadio.Size = new System.Drawing.Size(205, 46);
			this.taskListRadio.TabIndex = 1;
			this.taskListRadio.TabStop = true;
			this.taskListRadio.Text = "Task &List";
			this.taskListRadio.UseVisualStyleBackColor = true;
			this.taskListRadio.CheckedChanged += new System.EventHandler(this.taskListRadio_CheckedChanged);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(21, 638);
			this.okButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(164, 57);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "&OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(203, 638);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(175, 57);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// fontDialog
			// 
			this.fontDialog.AutoScroll = true;
			this.fontDialog.BackColor = System.Drawing.SystemColors.Window;
			this.fontDialog.ClientSize = new System.Drawing.Size(615, 521);
			this.fontDialog.ControlBox = false;
			this.fontDialog.Location = new System.Drawing.Point(1276, 545);
			this.fontDialog.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.fontDialog.Name = "fontDialog";
			this.fontDialog.SelectedFont = new System.Drawing.Font("Microsoft Sans Serif", 8.1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.fontDialog.ShowInTaskbar = false;
			this.fontDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.fontDialog.Text = "Font";
			this.fontDialog.Visible = false;
			// 
			// columnsButton
			// 
			this.columnsButton.Location = new System.Drawing.Point(264, 80);
			this.columnsButton.Name = "columnsButton";
			this.columnsButton.Size = new System.Drawing.Size(233, 54);
			this.columnsButton.TabIndex = 5;
			this.columnsButton.Text = "Columns...";
			this.columnsButton.UseVisualStyleBackColor = true;
			this.columnsButton.Click += new System.EventHandler(this.columnsButton_Click);
			// 
			// PageSetupDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(22F, 42F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(955, 764);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.fontPanel);
			this.Controls.Add(this.orientationPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(9, 10, 9, 10);
			this.Name = "PageSetupDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "EldeTec Print Page Setup";
			this.orientationPanel.ResumeLayout(false);
			this.orientationPanel.PerformLayout();
			this.fontPanel.ResumeLayout(false);
			this.fontPanel.PerformLayout();
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
