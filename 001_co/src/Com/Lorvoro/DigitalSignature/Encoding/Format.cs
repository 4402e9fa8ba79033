namespace Com.Lorvoro.DigitalSignature.Encoding
{
	/// <summary>
	/// A format key (for instance a distinguished name attribute such as "CN") and its text value.
	/// </summary>
	public class Format
	{
		public Format (string value)
		{
			Value = value;
		}

		/** <summary>The text of this format, used as the key of a {@link Com.Lorvoro.Collections.Properties}</summary> */
		public string Value { get; private set; }
	}
}
