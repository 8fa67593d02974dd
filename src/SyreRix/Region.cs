/*
 * Holds a rectangle's left, top, right and bottom edges with an id and a rule value, all set
 * together by Set.
 */
namespace SyreRix
{
	public struct Region
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		public int id;
		public int rule;

		public void Set(int l, int t, int r, int b, int i, int x)
		{
			left   = l;
			top    = t;
			right  = r;
			bottom = b;
			id     = i;
			rule   = x;
		}
	}
}
