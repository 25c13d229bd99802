// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;

namespace QuataTro.Automation
{
	/// <summary>A revision stamp: seconds since 1970-01-01 UTC (0 = never built).</summary>
	public class TimeType
	{
		private uint m_Seconds;

		public TimeType(uint seconds)
		{
			m_Seconds = seconds;
		}

		public uint Seconds
		{
			get { return m_Seconds; }
		}

		public DateTime ToLocalDateTime()
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(m_Seconds).ToLocalTime();
		}

		public override string ToString()
		{
			return m_Seconds == 0 ? "0" : ToLocalDateTime().ToString();
		}
	}

	/// <summary>
	/// A path to an object in the system, as text "Type:Instance/Type:Instance/...".
	/// </summary>
	public class Locator : ILocatable
	{
		private string m_Text;
		private string[] m_Segments;

		public Locator(string text)
		{
			m_Text = text ?? "";
			m_Segments = m_Text.Length == 0 ? new string[0] : m_Text.Split('/');
		}

		public int Count
		{
			get { return m_Segments.Length; }
		}

		public string this[int level]
		{
			get { return m_Segments[level]; }
		}

		public string IDTypeName(int level)
		{
			string segment = m_Segments[level];
			int colon = segment.IndexOf(':');
			return colon < 0 ? segment : segment.Substring(0, colon);
		}

		public string IDInstanceName(int level)
		{
			string segment = m_Segments[level];
			int colon = segment.IndexOf(':');
			return colon < 0 ? "" : segment.Substring(colon + 1);
		}

		/// <summary>The instance name of the last segment.</summary>
		public string TargetName
		{
			get { return Count == 0 ? "" : IDInstanceName(Count - 1); }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}

	/// <summary>Reason codes looked up by their number.</summary>
	public class IntToIReasonCodeAssociation
	{
		private Dictionary<int, IReasonCode> m_Codes = new Dictionary<int, IReasonCode>();

		public void Add(int code, IReasonCode value)
		{
			m_Codes[code] = value;
		}

		/// <summary>The reason code with that number, or null.</summary>
		public IReasonCode this[int code]
		{
			get
			{
				IReasonCode value;
				return m_Codes.TryGetValue(code, out value) ? value : null;
			}
		}
	}
}
