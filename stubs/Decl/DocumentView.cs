// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using QuataTro.Automation;

namespace QuataTro.DocumentView
{
	public interface IWorkspace
	{
	}

	public interface IDocument : IWorkspace
	{
		ChangeTracking CTS { get; }
		/// <summary>The views of the document (IView and plain controls).</summary>
		ArrayList Views { get; }
		void AddView(IView view);
		void RemoveView(IView view);
		void UpdateAllViews(object sender, object hint, Enum flags);
		void Save();
		object SystemOptions { get; }
		ISystem Sys { get; }
	}

	public interface IView
	{
		IDocument Document { get; set; }
		void OnUpdate(object sender, object hint, Enum flags);
		bool Close();
	}

	public interface IVectorableUI
	{
		ILocatable CurrentLocation { get; }
	}

	public interface ICommandTarget
	{
	}

	public delegate void ChangeTrackingEventHandler(object sender, ChangeTrackingEventArgs e);

	public class ChangeTrackingEventArgs : EventArgs
	{
		private object m_Record;

		public ChangeTrackingEventArgs(object record)
		{
			m_Record = record;
		}

		/// <summary>The undo record that was undone or redone.</summary>
		public object Record
		{
			get { return m_Record; }
		}
	}

	[Flags]
	public enum UpdateFlag
	{
		ConfigErrorsChanged = 0x0001,
		ComponentChanged = 0x0002,
		ConfigCommErrorsChanged = 0x0004,
		ConfigSaveFileStatus = 0x0008,
		ConfigBuildChanged = 0x0010,
		ComponentStatusChanged = 0x0020,
		ViewSelChanged = 0x0040,
		CH_DEVICE_ONLINE_STATE = 0x0080,
		RUNTIME_CHANGED = 0x0100,
		ComponentConnection = 0x0200
	}
}
