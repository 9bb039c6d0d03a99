using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Web;
using System.Xml.XPath;

using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;
using PG_SerialKeyMaker;

using EldeTec.Alerts;
using EldeTec.Dialogs;
using EldeTec.Forms;
using EldeTec.Support;
using EldeTec.Plugins;
using NYTCalendar;
using EldeTec.Calendar;
using EldeTec.UC;
using CalbeVik.WinForms.Keyboard;
using Diagnostics;
using NLog;

namespace EldeTec
{
  using Net.Toodledo;
  using UC;

  #region MainForm

  public partial class MainForm : Form
  {
  }
  #endregion

}
