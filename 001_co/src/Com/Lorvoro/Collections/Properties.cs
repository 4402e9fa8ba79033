using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace Com.Lorvoro.Collections
{
	/// <summary>
	/// Hashtable keys are case-sensitive by default, so "CN" and "cn" are different entries.
	/// </summary>
	public class Properties : Hashtable
	{
		/** <summary>A properties list with parsed {@link System.Security.Cryptography.X509Certificates.X500DistinguishedName}</summary> */
		public Properties (X500DistinguishedName data)
		{
			var entries = data.Name.Split (", ", '"');
			foreach (String entry in entries)
			{
				var keyValue = entry.Split ('=');
				// For "CN=Example", the key is "CN" and the value is "Example". An entry with no
				// '=' throws, and a repeated key keeps the last value.
				this [keyValue [0]] = keyValue [1];
			}
		}

		/** <summary>The indexer for this <c>Properties</c> class</summary> */
		public new String this [string key]
		{
			get { return (String) base [key]; }
			set { base [key] = value; }
		}

		/** <summary>The indexer for this <c>Properties</c> class that accepts a {@link Com.Lorvoro.DigitalSignature.Encoding.Format} as key</summary> */
		public String this [Com.Lorvoro.DigitalSignature.Encoding.Format key]
		{
			get { return this [key.Value]; }
			set { this [key.Value] = value; }
		}
	}
}
