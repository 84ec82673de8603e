using System;

namespace renrato.Components.common
{
	public class TypeCheck
	{
		/// <summary>
		/// Like String.Substring, but cut to what the text holds: never throws for a short or null text.
		/// </summary>
		public static string SubString(string text, int start, int length)
		{
			if (text == null || start >= text.Length) return "";
			return text.Substring(start, Math.Min(length, text.Length - start));
		}

		public static bool IsDate(string text)
		{
			DateTime date;
			return DateTime.TryParse(text, out date);
		}
	}
}
