/*
 * A tree view that turns on native double buffering once its handle exists and ORs an extra style
 * bit into its creation parameters. It also offers pre-order navigation and ancestry checks over
 * its nodes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EldeTec
{
  public class MyTreeView : TreeView
  {
    private const int TVM_SETEXTENDEDSTYLE = 0x1100 + 44;
    private const int TVM_GETEXTENDEDSTYLE = 0x1100 + 45;
    private const int TVS_EX_DOUBLEBUFFER = 0x0004;


    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.Style |= 0x80;
        return cp;
      }
    }

    public TreeNode GetNextNode(TreeNode n)
    {
      return GetNextNode(n, false);
    }

    /// <summary>
    /// Walks depth-first: the first child unless fromChild is set, else the next sibling, else it
    /// climbs to the parent with fromChild true so it does not descend again. E.g. with roots A
    /// (children A1, A2) and B, the order is A, A1, A2, B, then null.
    /// </summary>
    public TreeNode GetNextNode(TreeNode n, bool fromChild)
    {
      if (!fromChild && n.Nodes.Count > 0)
        return n.Nodes[0];
      if (n.Parent != null)
      {
        if (n.Index < (n.Parent.Nodes.Count - 1))
          return n.Parent.Nodes[n.Index + 1];
        return GetNextNode(n.Parent, true);
      }
      else if (n.Index < Nodes.Count - 1)
        return Nodes[n.Index + 1];
      return null;
    }

    public bool IsDescendantOf(TreeNode descendant, TreeNode ancestor)
    {
      TreeNode current;

      for (current = descendant.Parent; current != null; current = current.Parent)
      {
        if (current == ancestor)
          return true;
      }
      return false;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      Debug.WriteLine("setting double buffered");
      // The extended style message takes a mask in wparam and the style bits in lparam, and it
      // needs the window handle, which exists at this point.
      SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);

      base.OnHandleCreated(e);
    }
  }
}
