/*
 * Represents an LS2100 device in the workspace UI by wrapping the IDeviceInfo passed to
 * Initialize, which must run before any member that reads LS2100 or the device type. It supplies
 * the device's name, bitmap, type text, location, file path and property grid, and opens or closes
 * the network connection of an ILS2100Device. CreateNewComponent runs the creation wizard modally
 * and returns the device it built. The options object is static, so every proxy shares one
 * instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using QuataTro.Config.ProductDef;

using QuataTro.UI.Sys;
using QuataTro.DocumentView;
using QuataTro.InternalInterfaces;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100ComponentProxy : QuataTro.UI.Sys.DeviceProxy
	{
		/// <summary>
		/// Captured once in Initialize; DeviceType returns it as text.
		/// </summary>
		private ComponentType m_DeviceType;
		/// <summary>
		/// Shared by every proxy; created on the first read of the LS2100Options property.
		/// </summary>
		static private LS2100Options m_LS2100Options = null;

		public IDeviceInfo LS2100 
		{
			get
			{
				return Component as IDeviceInfo;
			}
			set
			{
				Component = value;
			}
		}

		#region IComponentProxy Members

		/// <summary>
		/// If the component is not an IDeviceInfo, LS2100 becomes null and the next line throws
		/// NullReferenceException.
		/// </summary>
		public override void Initialize(object component)
		{
			LS2100 = component as IDeviceInfo;

			m_DeviceType = LS2100.DeviceType;
		}

		public override string GetName()
		{
			return LS2100.Name;
		}
		
		public string DeviceType
		{
			get
			{
				return m_DeviceType.ToString();
			}
		}

		/// <summary>
		/// Throws ApplicationException instead of returning null when the resource bitmap is
		/// missing.
		/// </summary>
		public override Bitmap GetBitmap()
		{
			Bitmap result = LS2100ComponentUIResources.LS2100ComponentBitmap16x16;

			if (result == null)
				throw new ApplicationException(string.Format("No bitmap available for component {0}.", this.GetType()));
			
			return result;
		}

		public override IComponentFrameWnd CreateViewer(Form parentForm)
		{
			//Cannot create view for legacy device. Return null.
			MessageBox.Show("LS2100 is not supported in this version of ToolboxST", 
				Application.ProductName, 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Error);
			
			return null;
		}

		public override bool IsController
		{
			get
			{
				return true;
			}
		}

		public override bool IsDevice
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Returns null if the wizard constructor throws GEException (the error is shown first) or
		/// if the dialog ends with anything but OK. The finally block disposes the wizard on every
		/// path where it was built.
		/// </summary>
		public static QuataTro.Automation.IDevice CreateNewComponent(IWorkspace workspace)
		{
			LS2100ComponentWizard wizard = null;

			try
			{
				try
				{
					wizard = new LS2100ComponentWizard(workspace);
				}
				catch (GEException gex)
				{
					ExceptionMessageBox.Show(gex);
					return null;
				}
				
				if (wizard.ShowDialog() == DialogResult.OK)
					return wizard.Device;
				else
					return null;
			}
			finally
			{
				if (wizard != null)
					wizard.Dispose();
			}
		}
		#endregion

		#region IDynamicPropertyProvider Members

		/// <summary>
		/// Builds a new proxy on each read and routes editor requests to SelectPropertyEditor.
		/// </summary>
		public override PropGridDataObjectProxy Properties
		{
			get
			{
				PropGridDataObjectProxy proxy = new PropGridDataObjectProxy(this, this.Resources, Workspace, GetType());
				proxy.EditorHandler = new PropertyEditorCreateHandler(SelectPropertyEditor);
				return proxy;
			}
		}

		#endregion

		#region ISystemCommunications Members


		/// <summary>
		/// Returns 0 for every non-null component.
		/// </summary>
		public override int ConnectedChannel(ISystemComponent component)
		{
			GEException.CheckForNullArgument(component, "component");

			int result = 0;

			return result;
		}

		/// <summary>
		/// The channel is only range-checked. The address of the first network adapter is copied
		/// into the connection before connecting, and Connect is skipped when the device is already
		/// connected. A failed connect is shown rather than thrown, and the result is read from
		/// IsConnected afterwards, so a failure returns false.
		/// </summary>
		public override bool ConnectToComponent(ISystemComponent component, int channel)
		{
			GEException.CheckForNullArgument(component, "component");

			if (channel < 0)
				throw new System.ArgumentOutOfRangeException("channel", channel, "Channel must zero or greater.");

			bool result = false;

			ILS2100Device device = component as ILS2100Device;

			if (device == null)
				throw new GEFatalException("ILS2100Device required!");

			INetworkAdapter networkAdapter = device.NetworkAdapters[0];
			if (networkAdapter != null)
				device.DeviceConnection.IPAddress = networkAdapter.GetIPAddress(0);

			try
			{
				if (!device.DeviceConnection.IsConnected)
				{
					if (CurrentFrame != null)
					{
						// The wait cursor is shown only when there is a current frame.
						using (new WaitCursor(CurrentFrame as Form))
							device.DeviceConnection.Connect();
					}
					else
						device.DeviceConnection.Connect();
				}
			}
			catch (Exception ex)
			{
				ExceptionMessageBox.Show(ex, string.Format(GlobalResources.ConnectTo, this.GetName()));
			}

			result = device.DeviceConnection.IsConnected;

			return result;
		}
		
		/// <summary>
		/// Returns false when there is no first adapter or when the connection stays closed. A
		/// GEFatalException is rethrown. Any other exception disconnects DspCommandConnection, is
		/// shown over the owner and returns false.
		/// </summary>
		public override bool ConnectToComponent(ISystemComponent component, bool useDesignated, Form owner)
		{
			GEException.CheckForNullArgument(component, "component");
			GEException.CheckForNullArgument(useDesignated, "useDesignated");

			ILS2100Device device = component as ILS2100Device;

			if (device == null)
				throw new GEFatalException("ILS2100Device required!");

			INetworkAdapter networkAdapter = device.NetworkAdapters[0];

			if (networkAdapter == null)
				return false;

			device.DeviceConnection.IPAddress = networkAdapter.GetIPAddress(0);

			try
			{
				string msg = string.Format(GlobalResources.ConnectingTo, device.Name);
				using (new WaitForm(owner, msg))
				{
					device.DeviceConnection.Connect();
					// Returning here still disposes the wait form through the using block.
					if (!device.DeviceConnection.IsConnected)
						return false;
				}
			}
			catch(Exception ex)
			{
				if (ex is GEFatalException)
					throw;

				device.DspCommandConnection.Disconnect();
				ExceptionMessageBox.Show(owner, ex);
				return false;
			}

			return device.DeviceConnection.IsConnected;
		}
		
		/// <summary>
		/// Disconnect runs only while the device is connected, so a second call does nothing.
		/// </summary>
		public virtual void DisconnectFromComponent(ISystemComponent component)
		{
			GEException.CheckForNullArgument(component, "component");

			ILS2100Device device = component as ILS2100Device;

			if (device == null)
				throw new GEFatalException("ILS2100Device required!");

			if (device.DeviceConnection.IsConnected)
				device.DeviceConnection.Disconnect();
		}

		/// <summary>
		/// Returns null for every property name.
		/// </summary>
		public object SelectPropertyEditor(object[] dataObjects, string propertyName)
		{
			object result = null;

			return result;
		}

		#endregion

		#region ILegacyDevice Members

		/// <summary>
		/// Opens the device by Name through Sys. Any failure is rethrown as a GEException that
		/// carries the name and keeps the original exception as its inner exception.
		/// </summary>
		public override ISystemComponent LoadComponent(IErrorContext errorContext, object refer)
		{
			ISystemComponent loadedComponent = null;

			try
			{
				loadedComponent = this.Sys.OpenDevice(Name, errorContext, refer);
			}
			catch(Exception ex)
			{
				throw new GEException(ExceptionResources.FailedToOpenComponent, ex, Name);
			}

			return loadedComponent;
		}

		public override Locator Location
		{
			get
			{
				return LS2100.Location;
			}
		}
		#endregion

		#region IDynamicComponent Members

		public static LS2100Options LS2100Options
		{
			get
			{
				if (m_LS2100Options == null)
					m_LS2100Options = new LS2100Options();

				return m_LS2100Options;
			}
		}

		/// <summary>
		/// Returns a one-element array holding the shared options instance.
		/// </summary>
		public static IOptionsData[] GetOptions()
		{
			IOptionsData[] result = new IOptionsData[1];
			result[0] = LS2100Options;
			return result;
		}
		#endregion
			
		#region IRecreatable Members
			/// <summary>
			/// Returns null when Sys or Name is null. Otherwise, for example, WorkingDirectory
			/// "C:\Sys1" and device name "LS1" give "C:\Sys1\LS1\device.xml".
			/// </summary>
			public override string ComponentFilePath
			{
			get
			{
				if (Sys == null || Name == null)
					return null;

				string directory = Path.Combine(Sys.WorkingDirectory, LS2100.Name);
				string filename = Path.Combine(directory, "device.xml");
				return filename;
			}
		}
		
		public override string ComponentTypeName
		{
			get
			{
				return "LS2100";
			}
		}
		#endregion
	}
}
