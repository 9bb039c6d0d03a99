using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Web;
using System.Xml.XPath;

using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Printing;

namespace EldeTec
{
  /// <summary>
  /// Print document subclass that adds nothing to PrintDocument yet.
  /// </summary>
  public class MyPrintDocument : PrintDocument
  {

    public MyPrintDocument()
    {
    }
  }
}
