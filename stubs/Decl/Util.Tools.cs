// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace QuataTro.Util
{
	/// <summary>The host's global settings.</summary>
	public static class ToolboxGlobal
	{
		private static readonly ToolboxValues s_Values = new ToolboxValues();

		public static ToolboxValues Values
		{
			get { return s_Values; }
		}
	}

	/// <summary>
	/// The store of settings by key. A key that was never set reads as false, so flags can be
	/// read with a (bool) cast. "CurrentUser\\..." values last for the user from one run to the
	/// next, in the user's registry under Software\QuataTro (Mono keeps it in ~/.mono/registry);
	/// all others last for the run only.
	/// </summary>
	public class ToolboxValues
	{
		private const string CurrentUser = "CurrentUser\\";

		private Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public object this[string key]
		{
			get
			{
				lock (m_Values)
				{
					object value;
					if (!m_Values.TryGetValue(key, out value) && key.StartsWith(CurrentUser))
					{
						using (RegistryKey user = Registry.CurrentUser.OpenSubKey(UserKey(key)))
							value = user == null ? null : user.GetValue(UserValueName(key));
						bool flag;
						if (value != null && bool.TryParse(value.ToString(), out flag))
							value = flag;
					}
					return value ?? false;
				}
			}
			set
			{
				SetValue(key, value);
			}
		}

		public void SetValue(string key, object value)
		{
			lock (m_Values)
			{
				m_Values[key] = value;
				if (key.StartsWith(CurrentUser))
				{
					using (RegistryKey user = Registry.CurrentUser.CreateSubKey(UserKey(key)))
						user.SetValue(UserValueName(key), value.ToString());
				}
			}
		}

		/// <summary>"CurrentUser\\LS2100\\Name" is the value Name of Software\QuataTro\LS2100.</summary>
		private static string UserKey(string key)
		{
			return "Software\\QuataTro\\" + key.Substring(CurrentUser.Length, key.LastIndexOf('\\') - CurrentUser.Length);
		}

		private static string UserValueName(string key)
		{
			return key.Substring(key.LastIndexOf('\\') + 1);
		}

		public void Remove(string key)
		{
			lock (m_Values)
			{
				m_Values.Remove(key);
			}
		}

		public bool Contains(string key)
		{
			lock (m_Values)
			{
				return m_Values.ContainsKey(key);
			}
		}
	}

	/// <summary>Measures the time of a block of code (used in `using`).</summary>
	public class CodeTimer : IDisposable
	{
		private Stopwatch m_Stopwatch;

		public CodeTimer(string name)
		{
			m_Stopwatch = Stopwatch.StartNew();
		}

		public void Dispose()
		{
			m_Stopwatch.Stop();
		}
	}

	/// <summary>A stopwatch; Duration is in seconds.</summary>
	public class HighPerfTimer
	{
		private Stopwatch m_Stopwatch = new Stopwatch();

		public void Start()
		{
			m_Stopwatch.Reset();
			m_Stopwatch.Start();
		}

		public void Stop()
		{
			m_Stopwatch.Stop();
		}

		public double Duration
		{
			get { return m_Stopwatch.Elapsed.TotalSeconds; }
		}
	}

	public static class GeTrace
	{
		public static void WriteLine(string text)
		{
			Trace.WriteLine(text);
		}
	}

	public static class FileUtils
	{
		public static string GetTempFileName()
		{
			return Path.GetTempFileName();
		}
	}

	/// <summary>The serial port used to reach a controller.</summary>
	public class CommPort
	{
		private Port m_Port;

		public Port Port
		{
			get { return m_Port; }
			set { m_Port = value; }
		}
	}
}
