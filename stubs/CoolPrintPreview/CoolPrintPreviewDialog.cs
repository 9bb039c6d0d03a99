// Stand-in for the outside print preview library CoolPrintPreview (its CoolPrintPreviewDialog),
// which cannot be had here. A window the size of its owner's form showing the document in
// WinForms' PrintPreviewControl, with buttons to print, page through and zoom.
using System.Drawing.Printing;
using System.Windows.Forms;

namespace CoolPrintPreview
{
	public class CoolPrintPreviewDialog : Form
	{
		readonly PrintPreviewControl _preview = new PreviewControl { Dock = DockStyle.Fill };
		readonly ToolStripLabel _pageLabel = new ToolStripLabel();

		public CoolPrintPreviewDialog(Control parentForm)
		{
			Text = "Print Preview";
			if (parentForm != null && parentForm.FindForm() != null)
			{
				StartPosition = FormStartPosition.Manual;
				Bounds = parentForm.FindForm().Bounds;
			}

			ToolStrip tools = new ToolStrip();
			tools.Items.Add("Print", null, (s, e) => Document.Print());
			tools.Items.Add("Previous", null, (s, e) => ShowPage(_preview.StartPage - 1));
			tools.Items.Add("Next", null, (s, e) => ShowPage(_preview.StartPage + 1));
			tools.Items.Add(_pageLabel);
			tools.Items.Add("Whole page", null, (s, e) => _preview.AutoZoom = true);
			tools.Items.Add("Zoom in", null, (s, e) => ZoomBy(1.25));
			tools.Items.Add("Zoom out", null, (s, e) => ZoomBy(0.8));
			tools.Items.Add("Close", null, (s, e) => Close());

			Controls.Add(_preview);
			Controls.Add(tools);
			ShowPage(0);
		}

		public PrintDocument Document
		{
			get { return _preview.Document; }
			set { _preview.Document = value; ShowPage(0); }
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
