/*
 * Splash window: on its first background paint it creates, shows and activates MainForm and then
 * hides itself. A timer also hides it once MainForm.IsActive turns true, and after that it stops
 * polling.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace EldeTec
{
	public class StartForm : Form
	{
		MainForm main;
		bool     started;
		
		private IContainer components;
		private Timer timer1;
		
		public StartForm()
		{
			InitializeComponent();
			
			this.timer1.Tick += new EventHandler(timer1_Tick);
            this.timer1.Start();
		}

        private void timer1_Tick(object sender, EventArgs e)
        {
                if (MainForm.IsActive)
                {
                        timer1.Stop();
                        this.Hide();
                }
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			
			App.SetFontsIn(this, App.Font, null);
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
			
			// Background painting happens many times, so this flag makes sure MainForm is created
			// only once.
			if (!started)
			{
				started = true;
				
				main = new MainForm();
			
				main.Show();
				main.Activate();
				
				this.Hide();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(StartForm));
			this.timer1 = new Timer(this.components);
			this.SuspendLayout();
			// 
			// StartForm
			// 
			this.AutoScaleDimensions = new SizeF(240F, 240F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.BackgroundImage = EldeTec.Properties.Resources.EldeTec_Splash_3;
			this.BackgroundImageLayout = ImageLayout.Zoom;
			this.ClientSize = new Size(1820, 887);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Margin = new Padding(10, 13, 10, 13);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartForm";
			this.Opacity = 0.7;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
