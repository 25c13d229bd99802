// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.DocumentView;
using QuataTro.UI.Dsp;
using QuataTro.UI.SoftwareTree;
using QuataTro.UI.Sys;
using QuataTro.Util;

namespace QuataTro.UI.Controller
{
	/// <summary>
	/// The editor window of a controller device: its document, device, proxy, navigation history
	/// and the command handlers common to controller editors.
	/// </summary>
	public class ControllerFrameWnd : ComponentFrameWnd, IView
	{
		private const int MaxHistory = 50;

		private Workspace m_Doc = new Workspace();
		private IDevice m_Device;
		private object m_Proxy;
		private IWorkspace m_Workspace;
		private IComboDeviceConnection m_Connection;
		private List<Locator> m_History = new List<Locator>();
		private int m_HistoryPosition;
		private bool m_Navigating;

		public ControllerFrameWnd()
		{
			m_Doc.CTS.Changed += new EventHandler(OnModifiedChanged);
			m_Doc.ViewsUpdated += new Workspace.ViewsUpdatedHandler(OnDocumentUpdated);
		}

		#region Document, device and proxy

		protected IDocument ComponentDoc
		{
			get { return m_Doc; }
		}

		protected IDocument Document
		{
			get { return m_Doc; }
		}

		IDocument IView.Document
		{
			get { return m_Doc; }
			set { }
		}

		bool IView.Close()
		{
			Close();
			return true;
		}

		/// <summary>The device being edited; the document saves it.</summary>
		protected IDevice Device
		{
			get { return m_Device; }
			set
			{
				if (m_Connection != null)
					m_Connection.ConnectionEvent -= new ConnectionEvent(OnConnectionEvent);
				m_Device = value;
				m_Doc.Device = value as ILS2100Device;
				m_Connection = value != null ? value.DeviceConnection : null;
				if (m_Connection != null)
					m_Connection.ConnectionEvent += new ConnectionEvent(OnConnectionEvent);
				if (TheDevice != null && ErrorContext != null)
					TheDevice.ErrorContext = ErrorContext;
				ResetTitle();
			}
		}

		/// <summary>The device (read by dialogs such as the controller set-time dialog).</summary>
		public IDevice CurrentDevice
		{
			get { return m_Device; }
		}

		private ILS2100Device TheDevice
		{
			get { return m_Device as ILS2100Device; }
		}

		protected object Proxy
		{
			get { return m_Proxy; }
		}

		protected ISystemComponent SysComponent
		{
			get { return m_Device as ISystemComponent; }
		}

		protected virtual SoftwareControl SoftwareControl
		{
			get { return null; }
		}

		/// <summary>Also makes the device report into the context, so its messages reach the log.</summary>
		public override IErrorContext ErrorContext
		{
			get { return base.ErrorContext; }
			set
			{
				base.ErrorContext = value;
				if (TheDevice != null && value != null)
					TheDevice.ErrorContext = value;
			}
		}

		/// <summary>
		/// Keeps the proxy and the workspace, makes this the proxy's current frame and starts a new
		/// error context. The derived window then loads the device and sets Device.
		/// </summary>
		public virtual bool InitializeView(Form parentForm, IWorkspace ws, ComponentProxy component)
		{
			m_Proxy = component;
			m_Workspace = ws;
			m_Doc.Parent = ws as IDocument;
			if (component != null)
				component.CurrentFrame = this;
			if (parentForm != null)
				Owner = parentForm;
			ErrorContext = new ErrorContext();
			if (ws is IDocument)
				((IDocument)ws).AddView(this);
			return true;
		}

		public virtual void OnUpdate(object sender, object hint, Enum flags)
		{
			if (flags is UpdateFlag &&
				((UpdateFlag)flags & (UpdateFlag.ComponentChanged | UpdateFlag.ConfigSaveFileStatus | UpdateFlag.ConfigBuildChanged)) != 0)
				ResetTitle();
		}

		public virtual bool CanClose
		{
			get
			{
				if (!m_Doc.CTS.IsDirty())
					return true;
				string msg = "Save changes to " + DeviceName + "?";
				DialogResult answer = MessageBox.Show(this, msg, Application.ProductName,
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (answer == DialogResult.Cancel)
					return false;
				return answer == DialogResult.No || SaveDocument();
			}
		}

		protected bool CheckOKToSaveVersion()
		{
			return true;
		}

		protected void ResetTitle()
		{
			Text = (m_Device != null ? DeviceName + " - " : "") + "LS2100" + (m_Doc.CTS.IsDirty() ? " *" : "");
		}

		private string DeviceName
		{
			get { return TheDevice != null ? TheDevice.Name : ""; }
		}

		private bool SaveDocument()
		{
			try
			{
				using (new WaitCursor(this))
					m_Doc.Save();
			}
			catch (Exception e)
			{
				ExceptionMessageBox.Show(this, e);
				return false;
			}
			Log(ErrorType.Information, "Saved " + DeviceName);
			m_Doc.UpdateAllViews(this, null, UpdateFlag.ConfigSaveFileStatus);
			ResetTitle();
			return true;
		}

		private void Log(ErrorType type, string message)
		{
			if (ErrorContext != null)
				ErrorContext.ReportError(TheDevice != null ? TheDevice.Location : null, type, message);
		}

		/// <summary>The title follows the modified flag, which a worker thread may change.</summary>
		private void OnModifiedChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(ResetTitle));
			else
				ResetTitle();
		}

		/// <summary>Status tab children follow the document; tab changes go into the history.</summary>
		private void OnDocumentUpdated(object sender, object hint, Enum flags)
		{
			m_AuxTabs.OnUpdate(m_Doc, sender, hint, flags);
			if (flags is UpdateFlag && ((UpdateFlag)flags & UpdateFlag.ViewSelChanged) != 0)
				RecordHistory();
		}

		/// <summary>Tells the views that the device went online or offline.</summary>
		private void OnConnectionEvent(object sender, ConnectionEventData eventData)
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(NotifyConnection));
			else
				NotifyConnection();
		}

		private void NotifyConnection()
		{
			if (m_Device == null || m_Device.DeviceConnection == null)
				return;
			m_Doc.UpdateAllViews(this, m_Device.DeviceConnection.IsConnected,
				UpdateFlag.ComponentConnection | UpdateFlag.CH_DEVICE_ONLINE_STATE);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			RecordHistory();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (!e.Cancel && !CanClose)
				e.Cancel = true;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (m_Connection != null)
				m_Connection.ConnectionEvent -= new ConnectionEvent(OnConnectionEvent);
			if (m_Workspace is IDocument)
				((IDocument)m_Workspace).RemoveView(this);
			base.OnFormClosed(e);
		}

		#endregion

		#region Navigation and history

		public virtual bool NavigateToPhase2(Locator loc, int level)
		{
			return false;
		}

		/// <summary>Position 0 is the newest entry; setting it shows that entry.</summary>
		protected int HistoryPosition
		{
			get { return m_HistoryPosition; }
			set
			{
				if (m_History.Count == 0)
					return;
				m_HistoryPosition = Math.Max(0, Math.Min(value, m_History.Count - 1));
				Navigate(m_History[m_HistoryPosition]);
			}
		}

		protected int HistoryCount
		{
			get { return m_History.Count; }
		}

		/// <summary>Navigates without recording; the level is the device's segment in the locator.</summary>
		private bool Navigate(Locator loc)
		{
			int level = TheDevice != null && TheDevice.Location != null ? TheDevice.Location.Count - 1 : 0;
			m_Navigating = true;
			try
			{
				return NavigateToPhase2(loc, Math.Max(level, 0));
			}
			finally
			{
				m_Navigating = false;
			}
		}

		/// <summary>Puts the current location in front of the history, dropping the entries ahead of it.</summary>
		private void RecordHistory()
		{
			if (m_Navigating || m_Device == null)
				return;
			object current = CurrentLocation;
			Locator loc = current as Locator;
			if (loc == null && current is IDeviceInfo)
				loc = ((IDeviceInfo)current).Location;
			if (loc == null && current is ILS2100Device)
				loc = ((ILS2100Device)current).Location;
			if (loc == null)
				return;
			m_History.RemoveRange(0, m_HistoryPosition);
			m_HistoryPosition = 0;
			if (m_History.Count > 0 && m_History[0].ToString() == loc.ToString())
				return;
			m_History.Insert(0, loc);
			if (m_History.Count > MaxHistory)
				m_History.RemoveAt(m_History.Count - 1);
		}

		#endregion

		#region Command handlers

		protected virtual void OnDeviceOnline(UICommand cmd)
		{
		}

		protected virtual void OnUpdateDeviceOnline(UICommand cmd)
		{
		}

		protected void OnCommandExecuted(UICommand cmd)
		{
			ResetTitle();
		}

		protected void OnFileSave(UICommand cmd)
		{
			if (CheckOKToSaveVersion())
				SaveDocument();
		}

		protected void OnUpdateFileSave(UICommand cmd)
		{
			cmd.Enabled = m_Doc.CTS.IsDirty();
		}

		protected void OnFileClose(UICommand cmd)
		{
			Close();
		}

		/// <summary>Asks for a DSP parameter or variable name and shows it in the Settings tab.</summary>
		protected void OnEditFind(UICommand cmd)
		{
			ILS2100Device device = TheDevice;
			if (device == null || device.DspConfig == null)
				return;
			string name = AskText("Find", "Parameter or variable name:");
			if (string.IsNullOrEmpty(name))
				return;
			string type = null;
			if (device.DspConfig.ParameterList[name] != null)
				type = "DspParameter";
			else if (device.DspConfig.VariableList[name] != null)
				type = "DspVariable";
			if (type == null || !Navigate(new Locator(device.Location + "/" + type + ":" + name)))
			{
				MessageBox.Show(this, "'" + name + "' was not found.", Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			RecordHistory();
		}

		protected void OnViewForces(UICommand cmd)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> value in ControllerValues())
			{
				if (value.Key.StartsWith("Forced."))
					lines.Add(value.Key.Substring("Forced.".Length) + " = " + value.Value);
			}
			if (lines.Count == 0)
				lines.Add("No forced variables");
			ShowReport("Forced Variables", lines);
		}

		protected void OnViewGlobalVars(UICommand cmd)
		{
			ShowReport("Global Variables", VariableLines());
		}

		protected void OnViewWatches(UICommand cmd)
		{
			ShowReport("Watch Window", LiveValueLines());
		}

		protected void OnViewTrenders(UICommand cmd)
		{
			ShowReport("Trender", LiveValueLines());
		}

		/// <summary>Compares this device's file with another device.xml line by line.</summary>
		protected void OnCompareDevice(UICommand cmd)
		{
			ILS2100Device device = TheDevice;
			if (device == null)
				return;
			string own = Path.Combine(device.WorkingDirectory, "device.xml");
			string other;
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Device files (device.xml)|device.xml|XML files (*.xml)|*.xml";
				dialog.InitialDirectory = Path.GetDirectoryName(device.WorkingDirectory); // the system's folder
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				other = dialog.FileName;
			}
			string[] ownLines = File.Exists(own) ? File.ReadAllLines(own) : new string[0];
			string[] otherLines = File.ReadAllLines(other);
			List<string> lines = new List<string>();
			lines.Add("< " + own);
			lines.Add("> " + other);
			foreach (string line in ownLines)
			{
				if (Array.IndexOf(otherLines, line) < 0)
					lines.Add("< " + line.Trim());
			}
			foreach (string line in otherLines)
			{
				if (Array.IndexOf(ownLines, line) < 0)
					lines.Add("> " + line.Trim());
			}
			if (lines.Count == 2)
				lines.Add("The devices are the same.");
			ShowReport("Compare Devices", lines);
		}

		protected void OnReportGlobalVariable(UICommand cmd)
		{
			GenerateReport("Global Variables");
		}

		protected void OnReportAlarm(UICommand cmd)
		{
			GenerateReport("Alarms");
		}

		protected void OnReportBlockPin(UICommand cmd)
		{
			GenerateReport("Block Pins");
		}

		protected void OnReportEvent(UICommand cmd)
		{
			GenerateReport("Events");
		}

		protected void OnReportNovRam(UICommand cmd)
		{
			GenerateReport("NovRAM");
		}

		protected void OnDeviceUpload(UICommand cmd)
		{
			DspCommUI.UploadParameters(TheDevice, this, ComponentDoc);
		}

		protected void OnUpdateDeviceUpload(UICommand cmd)
		{
			cmd.Enabled = true;
		}

		protected void OnDeviceAdminTotalizers(UICommand cmd)
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> value in ControllerValues())
			{
				if (value.Key.StartsWith("Totalizer."))
					lines.Add(value.Key.Substring("Totalizer.".Length) + " = " + value.Value);
			}
			if (lines.Count == 0)
				lines.Add("No totalizers");
			ShowReport("Totalizers", lines);
		}

		protected void OnUpdateDeviceAdminTotalizers(UICommand cmd)
		{
			cmd.Enabled = m_Device != null && m_Device.DeviceConnection != null && m_Device.DeviceConnection.IsConnected;
		}

		protected void OnRestorePasswordProtection(UICommand cmd)
		{
			if (TheDevice == null)
				return;
			TheDevice.Protection.RestoreProtection();
			Log(ErrorType.Information, "Password protection restored for " + DeviceName);
		}

		#endregion

		#region Reports

		/// <summary>
		/// A report window titled with the report name: alarms and events list the controller's
		/// active faults and fault history, block pins the pointer parameters, NovRAM the parameter
		/// values, and the variable and configuration reports the DSP variables.
		/// </summary>
		protected void GenerateReport(string reportName)
		{
			string name = (reportName ?? "").ToLowerInvariant();
			List<string> lines = new List<string>();
			lines.Add(reportName + " - " + DeviceName + " - " + DateTime.Now);
			lines.Add("");
			if (name.Contains("alarm") || name.Contains("event"))
			{
				ControllerState state = TheDevice != null ? ControllerState.Open(TheDevice) : null;
				if (state == null)
					lines.Add("No controller answers.");
				else
					lines.AddRange(name.Contains("alarm") ? state.ActiveFaults : state.FaultHistory);
			}
			else if (name.Contains("pin") || name.Contains("novram"))
			{
				foreach (object item in Parameters())
				{
					DspParameter p = item as DspParameter;
					if (p == null)
						continue;
					if (name.Contains("novram"))
						lines.Add(string.Format("{0,-24} {1}", p.Name, p.Value));
					else if (p.IsPointer && p.GetPointerVar() != null)
						lines.Add(string.Format("{0,-24} -> {1}", p.Name, p.GetPointerVar().Name));
				}
			}
			else
			{
				lines.AddRange(VariableLines());
			}
			ShowReport(reportName, lines);
		}

		private IEnumerable Parameters()
		{
			ILS2100Device device = TheDevice;
			if (device == null || device.DspConfig == null || device.DspConfig.ParameterList == null)
				return new object[0];
			return device.DspConfig.ParameterList;
		}

		private IEnumerable Variables()
		{
			ILS2100Device device = TheDevice;
			IEnumerable list = device != null && device.DspConfig != null ? device.DspConfig.VariableList as IEnumerable : null;
			return list ?? new object[0];
		}

		private List<string> VariableLines()
		{
			List<string> lines = new List<string>();
			lines.Add(string.Format("{0,-24} {1,-8} {2,-40} {3}", "Name", "Address", "Long Name", "Scale Group"));
			foreach (IDspVariable v in Variables())
				lines.Add(string.Format("{0,-24} {1,-8} {2,-40} {3}", v.Name, v.Address, v.LongName, v.ScaleGroup));
			return lines;
		}

		/// <summary>The DSP variables the controller reports a value for, with that value.</summary>
		private List<string> LiveValueLines()
		{
			Dictionary<string, string> values = ControllerValues();
			List<string> lines = new List<string>();
			foreach (IDspVariable v in Variables())
			{
				string value;
				if (values.TryGetValue(v.Name, out value))
					lines.Add(string.Format("{0,-24} {1,-16} {2}", v.Name, value, v.LongName));
			}
			if (lines.Count == 0)
				lines.Add("No live values (the controller does not answer).");
			return lines;
		}

		private Dictionary<string, string> ControllerValues()
		{
			ControllerState state = TheDevice != null ? ControllerState.Open(TheDevice) : null;
			return state != null ? state.Values : new Dictionary<string, string>();
		}

		private void ShowReport(string title, IEnumerable<string> lines)
		{
			TextEditor editor = new TextEditor();
			editor.ReadOnly = true;
			editor.Text = title;
			editor.UserText = string.Join(Environment.NewLine, lines);
			editor.Show(this);
		}

		/// <summary>A small modal box asking for one line of text; null when cancelled.</summary>
		private string AskText(string title, string prompt)
		{
			using (Form form = new Form())
			{
				Label label = new Label();
				TextBox box = new TextBox();
				Button ok = new Button();
				Button cancel = new Button();
				form.Text = title;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.ClientSize = new System.Drawing.Size(320, 90);
				label.Text = prompt;
				label.SetBounds(10, 8, 300, 18);
				box.SetBounds(10, 28, 300, 20);
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(150, 58, 75, 24);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.SetBounds(235, 58, 75, 24);
				form.Controls.AddRange(new Control[] { label, box, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				return form.ShowDialog(this) == DialogResult.OK ? box.Text.Trim() : null;
			}
		}

		#endregion
	}
}
