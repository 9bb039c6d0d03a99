using System.Windows.Forms;

namespace EldeTec {
	/// <summary>
	/// A filter node and its label parts, as handed to the background count and back.
	/// </summary>
	internal struct NodeData {
		public TreeNode Node;
		public string NodeText;
		public string ParentText;
		public int Count;
	}
}
