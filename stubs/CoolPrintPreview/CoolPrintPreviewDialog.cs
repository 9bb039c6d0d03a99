// Stand-in for the outside print preview library CoolPrintPreview (its CoolPrintPreviewDialog),
// which cannot be had here. A window the size of its owner's form showing the document in
// WinForms' PrintPreviewControl, with buttons to print, page through and zoom.
using System.Drawing.Printing;
using System.Windows.Forms;

namespace CoolPrintPreview
{
	public class CoolPrintPreviewDialog : Form
	{
		PrintPreviewControl _preview;
		ToolStrip _tools;
		ToolStripButton _printButton;
		ToolStripButton _previousButton;
		ToolStripButton _nextButton;
		ToolStripLabel _pageLabel;
		ToolStripButton _wholePageButton;
		ToolStripButton _zoomInButton;
		ToolStripButton _zoomOutButton;
		ToolStripButton _closeButton;

		public CoolPrintPreviewDialog(Control parentForm)
		{
			InitializeComponent();
			if (parentForm != null && parentForm.FindForm() != null)
			{
				StartPosition = FormStartPosition.Manual;
				Bounds = parentForm.FindForm().Bounds;
			}
			ShowPage(0);
		}

		private void InitializeComponent()
		{
			this._preview = new PreviewControl();
			this._tools = new System.Windows.Forms.ToolStrip();
			this._printButton = new System.Windows.Forms.ToolStripButton();
			this._previousButton = new System.Windows.Forms.ToolStripButton();
			this._nextButton = new System.Windows.Forms.ToolStripButton();
			this._pageLabel = new System.Windows.Forms.ToolStripLabel();
			this._wholePageButton = new System.Windows.Forms.ToolStripButton();
			this._zoomInButton = new System.Windows.Forms.ToolStripButton();
			this._zoomOutButton = new System.Windows.Forms.ToolStripButton();
			this._closeButton = new System.Windows.Forms.ToolStripButton();
			this._tools.SuspendLayout();
			this.SuspendLayout();
			// 
			// _preview
			// 
			this._preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this._preview.Name = "_preview";
			// 
			// _tools
			// 
			this._tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._printButton,
			this._previousButton,
			this._nextButton,
			this._pageLabel,
			this._wholePageButton,
			this._zoomInButton,
			this._zoomOutButton,
			this._closeButton});
			this._tools.Name = "_tools";
			// 
			// _printButton
			// 
			this._printButton.Name = "_printButton";
			this._printButton.Text = "Print";
			this._printButton.Click += new System.EventHandler(this._printButton_Click);
			// 
			// _previousButton
			// 
			this._previousButton.Name = "_previousButton";
			this._previousButton.Text = "Previous";
			this._previousButton.Click += new System.EventHandler(this._previousButton_Click);
			// 
			// _nextButton
			// 
			this._nextButton.Name = "_nextButton";
			this._nextButton.Text = "Next";
			this._nextButton.Click += new System.EventHandler(this._nextButton_Click);
			// 
			// _pageLabel
			// 
			this._pageLabel.Name = "_pageLabel";
			// 
			// _wholePageButton
			// 
			this._wholePageButton.Name = "_wholePageButton";
			this._wholePageButton.Text = "Whole page";
			this._wholePageButton.Click += new System.EventHandler(this._wholePageButton_Click);
			// 
			// _zoomInButton
			// 
			this._zoomInButton.Name = "_zoomInButton";
			this._zoomInButton.Text = "Zoom in";
			this._zoomInButton.Click += new System.EventHandler(this._zoomInButton_Click);
			// 
			// _zoomOutButton
			// 
			this._zoomOutButton.Name = "_zoomOutButton";
			this._zoomOutButton.Text = "Zoom out";
			this._zoomOutButton.Click += new System.EventHandler(this._zoomOutButton_Click);
			// 
			// _closeButton
			// 
			this._closeButton.Name = "_closeButton";
			this._closeButton.Text = "Close";
			this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
			// 
			// CoolPrintPreviewDialog
			// 
			this.Controls.Add(this._preview);
			this.Controls.Add(this._tools);
			this.Name = "CoolPrintPreviewDialog";
			this.Text = "Print Preview";
			this._tools.ResumeLayout(false);
			this._tools.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public PrintDocument Document
		{
			get { return _preview.Document; }
			set { _preview.Document = value; ShowPage(0); }
		}

		void _printButton_Click(object sender, System.EventArgs e)
		{
			Document.Print();
		}

		void _previousButton_Click(object sender, System.EventArgs e)
		{
			ShowPage(_preview.StartPage - 1);
		}

		void _nextButton_Click(object sender, System.EventArgs e)
		{
			ShowPage(_preview.StartPage + 1);
		}

		void _wholePageButton_Click(object sender, System.EventArgs e)
		{
			_preview.AutoZoom = true;
		}

		void _zoomInButton_Click(object sender, System.EventArgs e)
		{
			ZoomBy(1.25);
		}

		void _zoomOutButton_Click(object sender, System.EventArgs e)
		{
			ZoomBy(0.8);
		}

		void _closeButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>Mono's control answers a zoom of 0 while it zooms to the whole page.</summary>
		void ZoomBy(double factor)
		{
			_preview.Zoom = (_preview.Zoom > 0 ? _preview.Zoom : 0.5) * factor;
		}

		/// <summary>The control keeps the start page within the document's pages.</summary>
		void ShowPage(int page)
		{
			_preview.StartPage = page < 0 ? 0 : page;
			_pageLabel.Text = "Page " + (_preview.StartPage + 1);
		}

		/// <summary>
		/// Mono's control renders the pages (on its first paint) through the document's own
		/// controller when that is a PrintControllerWithStatusDialog, which prints them instead,
		/// and otherwise leaves its preview controller in the document: the document keeps its
		/// controller aside while the control paints. Mono's preview also draws every page on
		/// paper of portrait shape: a landscape page is given paper of the turned size instead.
		/// </summary>
		class PreviewControl : PrintPreviewControl
		{
			protected override void OnPaint(PaintEventArgs e)
			{
				PrintDocument document = Document;
				PrintController own = document == null ? null : document.PrintController;
				if (own != null)
				{
					document.PrintController = new StandardPrintController();
					document.QueryPageSettings += Turn;
				}
				base.OnPaint(e);
				if (own != null)
				{
					document.PrintController = own;
					document.QueryPageSettings -= Turn;
				}
			}

			static void Turn(object sender, QueryPageSettingsEventArgs e)
			{
				if (!e.PageSettings.Landscape) return;
				PaperSize paper = e.PageSettings.PaperSize;
				e.PageSettings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
				e.PageSettings.Landscape = false;
			}
		}
	}
}
