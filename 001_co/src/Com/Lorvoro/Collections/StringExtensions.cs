namespace Com.Lorvoro.Collections
{
	using System.Collections.Generic;

	/// <summary>
	/// String helpers for parsing distinguished names.
	/// </summary>
	public static class StringExtensions
	{
		/**
		 * <summary>Splits a string on a separator, except where the separator lies between two quote characters.</summary>
		 * <param name="text">The string to split, e.g. <c>CN="Perez, Juan", O=Demo</c>.</param>
		 * <param name="separator">The separator, e.g. ", ".</param>
		 * <param name="quote">The quote character, e.g. '"'.</param>
		 * <returns>The parts, quotes kept as they are.</returns>
		*/
		public static string[] Split (this string text, string separator, char quote)
		{
			var parts = new List<string> ();
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text [i] == quote)
					quoted = !quoted;
				else if (!quoted && string.CompareOrdinal (text, i, separator, 0, separator.Length) == 0)
				{
					parts.Add (text.Substring (start, i - start));
					start = i + separator.Length;
					i = start - 1;
				}
			}
			parts.Add (text.Substring (start));
			return parts.ToArray ();
		}
	}
}
