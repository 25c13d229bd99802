// Plain stand-in for the LS2100 controller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using QuataTro.Automation;
using QuataTro.Comm.Controller;

namespace QuataTro.Comm.Controller
{
	/// <summary>
	/// Live data from the controller. Values are read from the controller file on demand, so a
	/// user's edit of controller.txt shows at the next read.
	/// </summary>
	public class LiveData
	{
		#region Fields

		private DeviceConnection m_Connection;
		private List<LiveClientList> m_Lists = new List<LiveClientList>();
		private bool m_Connected;
		private bool m_Suspended;

		#endregion

		public LiveData(DeviceConnection connection)
		{
			m_Connection = connection;
		}

		/// <summary>While true every sample reads as not valid; Connect clears it.</summary>
		public bool Suspended
		{
			get { return m_Suspended; }
			set { m_Suspended = value; }
		}

		public ILiveClientList AddList(object client)
		{
			LiveClientList list = new LiveClientList(this, client);
			m_Lists.Add(list);
			return list;
		}

		public void RemoveList(ILiveClientList list)
		{
			m_Lists.Remove(list as LiveClientList);
		}

		/// <summary>Throws when no controller answers.</summary>
		public void Connect()
		{
			m_Connection.OpenController();
			m_Connected = true;
			m_Suspended = false;
		}

		public void Disconnect()
		{
			m_Connected = false;
		}

		/// <summary>One sample per variable with the controller's current value (the heartbeat advances per read).</summary>
		internal ILiveValueSample[] Read(IList<LiveClientVar> vars)
		{
			ILiveValueSample[] samples = new ILiveValueSample[vars.Count];
			lock (ControllerState.FileLock)
			{
				ControllerState state = null;
				if (m_Connected && !m_Suspended)
				{
					try
					{
						state = m_Connection.OpenController();
					}
					catch (Exception)
					{
						state = null;	// the controller stopped answering: samples are not valid
					}
				}
				uint heartbeat = state == null ? 0u : state.Heartbeat;
				for (int i = 0; i < vars.Count; i++)
				{
					IVariable var = vars[i].Variable as IVariable;
					string text = state == null || var == null ? null : state.ValueOf(var.Name);
					samples[i] = new LiveValueSample(vars[i], text);
				}
				if (state != null && state.Heartbeat != heartbeat)
					state.Save();
			}
			return samples;
		}
	}

	public class LiveClientList : ILiveClientList
	{
		private LiveData m_LiveData;
		private object m_Client;
		private List<LiveClientVar> m_Vars = new List<LiveClientVar>();
		private int m_PeriodMs;

		public LiveClientList(LiveData liveData, object client)
		{
			m_LiveData = liveData;
			m_Client = client;
		}

		public LiveData LiveData
		{
			get { return m_LiveData; }
		}

		public ILiveClientVar Add(IVariable variable)
		{
			LiveClientVar var = new LiveClientVar(this, variable);
			m_Vars.Add(var);
			return var;
		}

		/// <summary>Records the period; values are read when asked for.</summary>
		public void Start(int periodMs)
		{
			m_PeriodMs = periodMs;
		}

		public ILiveValueSample[] GetCurrentValues()
		{
			return m_LiveData.Read(m_Vars);
		}
	}

	public class LiveClientVar : ILiveClientVar
	{
		private LiveClientList m_List;
		private IVariable m_Variable;
		private object m_ClientHandle;

		public LiveClientVar(LiveClientList list, IVariable variable)
		{
			m_List = list;
			m_Variable = variable;
		}

		public object Variable
		{
			get { return m_Variable; }
		}

		public object ClientHandle
		{
			get { return m_ClientHandle; }
			set { m_ClientHandle = value; }
		}

		public ILiveValueSample GetCurrentValue()
		{
			return m_List.LiveData.Read(new LiveClientVar[] { this })[0];
		}
	}

	/// <summary>A value read from the controller; not valid (flag ValidCountMask) when there is none.</summary>
	public class LiveValueSample : ILiveValueSample
	{
		private ILiveClientVar m_Var;
		private string m_Text;

		public LiveValueSample(ILiveClientVar var, string text)
		{
			m_Var = var;
			m_Text = text;
		}

		/// <summary>The value text, null when the sample holds no value.</summary>
		public string Text
		{
			get { return m_Text; }
		}

		public ILiveClientVar LiveVar
		{
			get { return m_Var; }
		}

		/// <summary>The plug-in reads any ValidCountMask bit as a sample that is not valid.</summary>
		public SampleFlagType SampleFlag
		{
			get { return m_Text == null ? SampleFlagType.ValidCountMask : (SampleFlagType)0; }
		}

		public double ToDouble(int index)
		{
			return ControllerState.ParseDouble(m_Text);
		}

		public long ToInt64(int index)
		{
			return ControllerState.ParseLong(m_Text);
		}

		public bool ToBool(int index)
		{
			return ControllerState.ParseDouble(m_Text) != 0;
		}

		/// <summary>The value text as a value of the data type ("Float", "Bool", ...), or by its look when none.</summary>
		public static object Typed(string text, string dataType)
		{
			if (text == null)
				return null;
			string type = (dataType ?? "").ToLowerInvariant();
			if (type.StartsWith("float") || type.StartsWith("real") || type.StartsWith("double"))
				return ControllerState.ParseDouble(text);
			if (type.StartsWith("bool"))
				return ControllerState.ParseDouble(text) != 0;
			long l;
			double d;
			bool b;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return ControllerState.ParseLong(text);
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			if (bool.TryParse(text, out b))
				return b;
			return text;
		}
	}
}

namespace QuataTro.Util
{
	/// <summary>Formats live samples for display.</summary>
	public static class LiveDataFormatter
	{
		/// <summary>The value text ("" when the sample holds no valid value); format is a numeric format when given.</summary>
		public static string GetFormattedValueText(ILiveValueSample sample, int index, string format, bool flag)
		{
			if (!IsValid(sample))
				return "";
			if (!string.IsNullOrEmpty(format))
				return sample.ToDouble(index).ToString(format);
			LiveValueSample own = sample as LiveValueSample;
			return own != null ? own.Text : sample.ToDouble(index).ToString();
		}

		public static Color GetFormattedValueColor(ILiveValueSample sample)
		{
			return IsValid(sample) ? Color.Black : Color.Gray;
		}

		private static bool IsValid(ILiveValueSample sample)
		{
			return sample != null && (sample.SampleFlag & SampleFlagType.ValidCountMask) == 0;
		}
	}
}
