// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;

namespace QuataTro.Automation
{
	/// <summary>
	/// An error of the host; the message is a format text (one of ExceptionResources) filled
	/// with arguments. ExceptionBaseText keeps the unfilled text so callers can tell errors apart.
	/// </summary>
	public class GEException : ApplicationException
	{
		private string m_Format;
		private object[] m_Args;

		public GEException(string format, params object[] args)
			: this(format, (Exception)null, args)
		{
		}

		public GEException(string format, Exception inner, params object[] args)
			: base(format, inner)
		{
			m_Format = format ?? "";
			m_Args = args ?? new object[0];
		}

		/// <summary>The format text the exception was made with.</summary>
		public string ExceptionBaseText
		{
			get { return m_Format; }
		}

		public override string Message
		{
			get
			{
				try
				{
					return string.Format(m_Format, m_Args);
				}
				catch (FormatException)
				{
					return m_Format;
				}
			}
		}

		public static void CheckForNullArgument(object arg, string name)
		{
			if (arg == null)
			{
				throw new ArgumentNullException(name);
			}
		}
	}

	/// <summary>An error after which the operation cannot go on.</summary>
	public class GEFatalException : GEException
	{
		public GEFatalException(string message)
			: base(message)
		{
		}
	}
}
