// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.DocumentView
{
	#region UICommand

	/// <summary>
	/// One named command. Its state is applied to every menu item and toolbar button that carries
	/// its name.
	/// </summary>
	public class UICommand
	{
		public delegate void ExecuteHandler(UICommand cmd);
		public delegate void UpdateHandler(UICommand cmd);

		private bool m_Enabled = true;
		private bool m_Checked;
		internal List<object> m_Items = new List<object>();
		internal ExecuteHandler m_Execute;
		internal UpdateHandler m_Update;

		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				foreach (object item in m_Items)
				{
					if (item is MenuItem)
						((MenuItem)item).Enabled = value;
					else if (item is ToolBarButton)
						((ToolBarButton)item).Enabled = value;
				}
			}
		}

		public bool Checked
		{
			get { return m_Checked; }
			set
			{
				m_Checked = value;
				foreach (object item in m_Items)
				{
					if (item is MenuItem)
						((MenuItem)item).Checked = value;
					else if (item is ToolBarButton)
						((ToolBarButton)item).Pushed = value;
				}
			}
		}
	}

	#endregion

	#region CommandRouter

	/// <summary>
	/// Routes menu item clicks and toolbar button clicks to the handlers registered for their
	/// command tag. Update handlers run when a menu pops up and, for toolbar buttons, on a timer.
	/// Items whose command has no handler, and menu commands without a tag, are shown disabled.
	/// </summary>
	public class CommandRouter : Component
	{
		public delegate void ExecuteHandler(UICommand cmd);

		private Dictionary<string, UICommand> m_Commands = new Dictionary<string, UICommand>();
		private Dictionary<object, UICommand> m_ItemCommands = new Dictionary<object, UICommand>();
		private HashSet<MenuItem> m_Untagged = new HashSet<MenuItem>();
		private Timer m_Timer;
		private object m_Host;
		private bool m_UpdateInvisibleItems;

		public event ExecuteHandler OnExecuted;

		public CommandRouter()
		{
			m_Timer = new Timer();
			m_Timer.Interval = 250;
			m_Timer.Tick += new EventHandler(OnTimerTick);
		}

		/// <summary>The command target; the toolbar timer runs while a host is set.</summary>
		public object Host
		{
			get { return m_Host; }
			set
			{
				m_Host = value;
				m_Timer.Enabled = value != null;
				Control control = value as Control;
				if (control != null)
					control.Disposed += delegate { Dispose(); };
			}
		}

		/// <summary>When false, items that are not visible are left out of updates.</summary>
		public bool UpdateInvisibleItems
		{
			get { return m_UpdateInvisibleItems; }
			set { m_UpdateInvisibleItems = value; }
		}

		public void SetCmdTag(object item, string tag)
		{
			if (item is ToolBar)
			{
				((ToolBar)item).ButtonClick += new ToolBarButtonClickEventHandler(OnButtonClick);
				return;
			}
			MenuItem menuItem = item as MenuItem;
			if (menuItem != null)
			{
				menuItem.Click += new EventHandler(OnMenuClick);
				menuItem.Popup += new EventHandler(OnMenuPopup);
			}
			if (string.IsNullOrEmpty(tag))
			{
				if (menuItem != null)
					m_Untagged.Add(menuItem);
				return;
			}
			UICommand cmd = GetCommand(tag);
			cmd.m_Items.Add(item);
			m_ItemCommands[item] = cmd;
		}

		public void AddHandler(string command, UICommand.ExecuteHandler execute, UICommand.UpdateHandler update)
		{
			UICommand cmd = GetCommand(command);
			cmd.m_Execute = execute;
			cmd.m_Update = update;
		}

		private UICommand GetCommand(string name)
		{
			UICommand cmd;
			if (!m_Commands.TryGetValue(name, out cmd))
			{
				cmd = new UICommand();
				m_Commands[name] = cmd;
			}
			return cmd;
		}

		/// <summary>Runs the command's update handler, then its execute handler if it stays enabled.</summary>
		private void Execute(object item)
		{
			UICommand cmd;
			if (!m_ItemCommands.TryGetValue(item, out cmd) || cmd.m_Execute == null)
				return;
			if (cmd.m_Update != null)
			{
				cmd.m_Update(cmd);
				if (!cmd.Enabled)
					return;
			}
			cmd.m_Execute(cmd);
			if (OnExecuted != null)
				OnExecuted(cmd);
		}

		private void Update(UICommand cmd)
		{
			if (cmd.m_Execute == null)
			{
				cmd.Enabled = false;
				return;
			}
			if (cmd.m_Update == null)
				return;
			if (!m_UpdateInvisibleItems)
			{
				bool anyVisible = false;
				foreach (object item in cmd.m_Items)
				{
					if ((item is MenuItem && ((MenuItem)item).Visible) ||
						(item is ToolBarButton && ((ToolBarButton)item).Visible))
						anyVisible = true;
				}
				if (!anyVisible)
					return;
			}
			cmd.m_Update(cmd);
		}

		private void OnMenuClick(object sender, EventArgs e)
		{
			Execute(sender);
		}

		private void OnButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			Execute(e.Button);
		}

		private void OnMenuPopup(object sender, EventArgs e)
		{
			foreach (MenuItem child in ((MenuItem)sender).MenuItems)
			{
				UICommand cmd;
				if (m_ItemCommands.TryGetValue(child, out cmd))
					Update(cmd);
				else if (m_Untagged.Contains(child) && child.MenuItems.Count == 0 && child.Text != "-")
					child.Enabled = false;
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			// Toolbar state follows only while the host window is on screen.
			Control host = m_Host as Control;
			if (host == null || !host.Visible || !host.IsHandleCreated)
				return;
			foreach (UICommand cmd in m_Commands.Values)
			{
				foreach (object item in cmd.m_Items)
				{
					if (item is ToolBarButton)
					{
						Update(cmd);
						break;
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Timer.Enabled = false;
				m_Timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	#endregion

	#region ChangeTracking

	/// <summary>
	/// The document's modified flag with undo and redo stacks of property changes. Each record is
	/// an UndoRecord_VarDgPropertyChange, the record the views' undo handlers look for.
	/// </summary>
	public class ChangeTracking
	{
		private Stack<UndoRecord_VarDgPropertyChange> m_Undo = new Stack<UndoRecord_VarDgPropertyChange>();
		private Stack<UndoRecord_VarDgPropertyChange> m_Redo = new Stack<UndoRecord_VarDgPropertyChange>();
		private bool m_Modified;

		public event ChangeTrackingEventHandler OnUndo;
		public event ChangeTrackingEventHandler OnRedo;
		/// <summary>Raised when the modified flag or the stacks change (the frame's title follows it).</summary>
		internal event EventHandler Changed;

		/// <summary>
		/// Records a property change made through an editor (the property grid, the variable grid),
		/// so that Undo sets the old value again and Redo the new one.
		/// </summary>
		public void RecordPropertyChange(object target, string property, object oldValue, object newValue)
		{
			m_Undo.Push(new UndoRecord_VarDgPropertyChange(target, property, oldValue, newValue));
			m_Redo.Clear();
			SetModifiedNoUndo();
		}

		public void SetModifiedNoUndo(bool modified = true)
		{
			m_Modified = modified;
			RaiseChanged();
		}

		public bool IsDirty()
		{
			return m_Modified;
		}

		public void ClearModified()
		{
			SetModifiedNoUndo(false);
		}

		public bool CanUndo()
		{
			return m_Undo.Count > 0;
		}

		public bool CanRedo()
		{
			return m_Redo.Count > 0;
		}

		public void Undo()
		{
			if (m_Undo.Count == 0)
				return;
			UndoRecord_VarDgPropertyChange record = m_Undo.Peek();
			Apply(record, true);
			m_Redo.Push(m_Undo.Pop());
			if (OnUndo != null)
				OnUndo(this, new ChangeTrackingEventArgs(record));
			SetModifiedNoUndo();
		}

		public void Redo()
		{
			if (m_Redo.Count == 0)
				return;
			UndoRecord_VarDgPropertyChange record = m_Redo.Peek();
			Apply(record, false);
			m_Undo.Push(m_Redo.Pop());
			if (OnRedo != null)
				OnRedo(this, new ChangeTrackingEventArgs(record));
			SetModifiedNoUndo();
		}

		/// <summary>Sets each changed property of the target to its old (undo) or new (redo) value.</summary>
		private static void Apply(UndoRecord_VarDgPropertyChange record, bool undo)
		{
			ArrayList items = new ArrayList(record.ChangeItems);
			if (undo)
				items.Reverse();
			foreach (UndoRecord_VarDgPropertyChange.UndoRecord_VarDgPropertyChangeItem item in items)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(record.Target)[item.Property];
				if (pd == null)
				{
					// Properties implemented explicitly are found on the target's interfaces.
					foreach (Type type in record.Target.GetType().GetInterfaces())
					{
						pd = TypeDescriptor.GetProperties(type)[item.Property];
						if (pd != null)
							break;
					}
				}
				if (pd == null || pd.IsReadOnly)
					throw new InvalidOperationException("Cannot set " + item.Property + " of " + record.Target + ".");
				pd.SetValue(record.Target, undo ? item.OldValue : item.NewValue);
			}
		}

		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}

	#endregion

	#region Workspace

	/// <summary>
	/// The document: the system, its views, change tracking and the device it saves. The start
	/// program makes one for the system; each editor window has its own, which takes Sys and
	/// SystemOptions from the workspace it was opened in.
	/// </summary>
	public class Workspace : IDocument
	{
		private static Workspace s_Current;

		private ISystem m_Sys;
		private object m_SystemOptions;
		private IDocument m_Parent;
		private ILS2100Device m_Device;
		private ChangeTracking m_CTS = new ChangeTracking();
		private ArrayList m_Views = new ArrayList();

		internal delegate void ViewsUpdatedHandler(object sender, object hint, Enum flags);
		/// <summary>Raised after UpdateAllViews has notified the views (the frame's status tab follows it).</summary>
		internal event ViewsUpdatedHandler ViewsUpdated;

		public Workspace(ISystem sys) : this()
		{
			m_Sys = sys;
			s_Current = this;
		}

		/// <summary>A frame's own document; it is not the current workspace.</summary>
		internal Workspace()
		{
			m_CTS.OnUndo += new ChangeTrackingEventHandler(OnUndoRedo);
			m_CTS.OnRedo += new ChangeTrackingEventHandler(OnUndoRedo);
		}

		/// <summary>An undone or redone change is shown by every view.</summary>
		private void OnUndoRedo(object sender, ChangeTrackingEventArgs e)
		{
			UpdateAllViews(this, e.Record, UpdateFlag.ComponentChanged);
		}

		/// <summary>The last workspace created.</summary>
		public static Workspace Current
		{
			get { return s_Current; }
		}

		/// <summary>The workspace a frame's document takes Sys and SystemOptions from.</summary>
		internal IDocument Parent
		{
			set { m_Parent = value; }
		}

		/// <summary>The device that Save writes.</summary>
		internal ILS2100Device Device
		{
			set { m_Device = value; }
		}

		public ISystem Sys
		{
			get { return m_Parent != null ? m_Parent.Sys : m_Sys; }
		}

		public object SystemOptions
		{
			get { return m_Parent != null ? m_Parent.SystemOptions : m_SystemOptions; }
			set { m_SystemOptions = value; }
		}

		public ChangeTracking CTS
		{
			get { return m_CTS; }
		}

		public ArrayList Views
		{
			get { return m_Views; }
		}

		public void AddView(IView view)
		{
			if (!m_Views.Contains(view))
				m_Views.Add(view);
			view.Document = this;
		}

		public void RemoveView(IView view)
		{
			m_Views.Remove(view);
		}

		public void UpdateAllViews(object sender, object hint, Enum flags)
		{
			foreach (object view in m_Views.ToArray())
			{
				if (view != sender && view is IView)
					((IView)view).OnUpdate(sender, hint, flags);
			}
			if (ViewsUpdated != null)
				ViewsUpdated(sender, hint, flags);
		}

		public void Save()
		{
			if (m_Device != null)
				m_Device.Save();
			m_CTS.ClearModified();
		}
	}

	#endregion
}
