/*
 * Gives tag lists their own type over FilteredBindingList, adding no members.
 */
namespace EldeTec
{
	public class TagList : FilteredBindingList<string>
	{
		public TagList()
		{
		}
	}
}
