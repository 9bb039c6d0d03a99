using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;

namespace EldeTec
{
  /// <summary>
  /// Print controller with the standard status dialog that turns the cancel error into a user
  /// cancellation.
  /// </summary>
  class MyPrintController : PrintControllerWithStatusDialog
  {
    public MyPrintController(PrintController controller)
      : base(controller)
    {
    }

    public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
    {
      try
      {
        return base.OnStartPage(document, e);
      }
      catch (Win32Exception x)
      {
        // A Win32Exception carrying the success code is treated as the user pressing Cancel in
        // the status dialog; any other error is shown to the user and printing stops.
        if (x.NativeErrorCode != 0)
        {
          EldeTec.Forms.MessageForm.Show("Print Controller: " + x.Message, "EldeTec", MessageBoxButtons.OK, MessageBoxIcon.None, false);
          e.Cancel = true;
        }
        else
        {
          e.Cancel = true;
          PrintManager.UserCancelled = true;
        }
        // Returns whatever Graphics the event args hold.
        return e.Graphics;
      }
    }
  }
}
