// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.InternalInterfaces;
using QuataTro.Util;

namespace QuataTro.UI.Sys
{
	/// <summary>The host's tree node for a component of the system.</summary>
	public class ComponentProxy
	{
		private IComponentFrameWnd m_CurrentFrame;

		/// <summary>The editor window open on this component (set by ControllerFrameWnd.InitializeView).</summary>
		public IComponentFrameWnd CurrentFrame
		{
			get { return m_CurrentFrame; }
			internal set { m_CurrentFrame = value; }
		}

		/// <summary>Connects with the current frame as the owner of any window shown.</summary>
		public bool ConnectToComponent(ISystemComponent component, bool useDesignated)
		{
			return ConnectToComponent(component, useDesignated, CurrentFrame as Form);
		}

		public virtual bool ConnectToComponent(ISystemComponent component, bool useDesignated, Form owner)
		{
			return false;
		}
	}

	/// <summary>The host's tree node for a device; the plug-in's proxy derives from it.</summary>
	public class DeviceProxy : ComponentProxy
	{
		private object m_Component;
		private ResourceManager m_Resources;

		protected object Component
		{
			get { return m_Component; }
			set { m_Component = value; }
		}

		public virtual void Initialize(object component)
		{
			m_Component = component;
		}

		public virtual string GetName()
		{
			return Name;
		}

		public virtual Bitmap GetBitmap()
		{
			return null;
		}

		public virtual IComponentFrameWnd CreateViewer(Form parentForm)
		{
			return null;
		}

		public virtual bool IsController
		{
			get { return false; }
		}

		public virtual bool IsDevice
		{
			get { return false; }
		}

		public virtual PropGridDataObjectProxy Properties
		{
			get { return null; }
		}

		public virtual int ConnectedChannel(ISystemComponent component)
		{
			return 0;
		}

		public virtual bool ConnectToComponent(ISystemComponent component, int channel)
		{
			return false;
		}

		public virtual ISystemComponent LoadComponent(IErrorContext errorContext, object refer)
		{
			return Sys != null ? Sys.OpenDevice(Name, errorContext, refer) : null;
		}

		public virtual Locator Location
		{
			get
			{
				IDeviceInfo info = m_Component as IDeviceInfo;
				return info != null ? info.Location : null;
			}
		}

		public virtual string ComponentFilePath
		{
			get { return null; }
		}

		public virtual string ComponentTypeName
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// The component's UI resources in the proxy's assembly, named
		/// &lt;proxy namespace&gt;.&lt;ComponentTypeName&gt;ComponentUIResources.
		/// </summary>
		protected ResourceManager Resources
		{
			get
			{
				if (m_Resources == null)
					m_Resources = new ResourceManager(GetType().Namespace + "." + ComponentTypeName + "ComponentUIResources", GetType().Assembly);
				return m_Resources;
			}
		}

		protected IWorkspace Workspace
		{
			get { return QuataTro.DocumentView.Workspace.Current; }
		}

		protected ISystem Sys
		{
			get
			{
				QuataTro.DocumentView.Workspace ws = QuataTro.DocumentView.Workspace.Current;
				return ws != null ? ws.Sys : null;
			}
		}

		protected string Name
		{
			get
			{
				IDeviceInfo info = m_Component as IDeviceInfo;
				return info != null ? info.Name : null;
			}
		}
	}

	/// <summary>The host's tree node for a network; the frame reads its name from update hints.</summary>
	public class NetworkComponentProxy : ComponentProxy
	{
		private string m_Name;

		public NetworkComponentProxy(string name)
		{
			m_Name = name;
		}

		public string Name
		{
			get { return m_Name; }
		}
	}
}
