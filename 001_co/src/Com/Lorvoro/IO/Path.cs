namespace Com.Lorvoro.IO
{
	using System.IO;

	/// <summary>
	/// This name hides System.IO.Path, hence the fully qualified call below.
	/// </summary>
	public class Path
	{
		/**
		 * <summary>Removes the extension of a path on a string.</summary>
		 * <param name="path">The path to remove the extension from.</param>
		 * <returns>The path with the extension removed.</returns>
		*/
		public static string RemoveExtension (string path)
		{
			// A null extension removes the last extension and its dot, so "a.tar.gz" gives
			// "a.tar".
			return System.IO.Path.ChangeExtension (path, null);
		}
	}
}
