using System;

namespace EldeTec
{
	/// <summary>
	/// Tells SyncComplete listeners whether the sync changed local data.
	/// </summary>
	public class SyncEventArgs : EventArgs
	{
		public bool HasChangedLocalData { get; private set; }

		public SyncEventArgs(bool hasChangedLocalData)
		{
			HasChangedLocalData = hasChangedLocalData;
		}
	}
}
