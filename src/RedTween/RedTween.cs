using System;

namespace RedTween
{
	public static class RedTween
	{
		/// A new set; onComplete is called once all its tracks have played.
		public static Set CreateSet(string name, Action onComplete)
		{
			return new Set(name, onComplete);
		}
	}
}
