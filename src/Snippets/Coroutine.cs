using System.Collections.Generic;

namespace Snippets
{
	/// <summary>
	/// Runs an iterator one step at a time.
	/// </summary>
	public class Coroutine<T>
	{
		IEnumerator<T> steps;

		public Coroutine(IEnumerable<T> enumerable)
		{
			if (enumerable != null)
				steps = enumerable.GetEnumerator();
		}

		/// <summary>
		/// False once the coroutine has finished.
		/// </summary>
		public bool executeStep()
		{
			return steps != null && steps.MoveNext();
		}
	}
}
