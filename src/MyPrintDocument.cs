/*
 * A PrintDocument subclass that adds no behaviour to its base.
 */
using System.Drawing.Printing;

namespace EldeTec
{
  public class MyPrintDocument : PrintDocument
  {

    public MyPrintDocument()
    {
    }
  }
}
