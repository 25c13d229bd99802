using System;
using System.Collections;
using System.Windows.Forms;
using System.Net;
using QuataTro.Util;
using QuataTro.Automation;
using QuataTro.InternalInterfaces;
using QuataTro.UI.Controller;
using QuataTro.UI.LS2100;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100DeviceDownload.
	/// </summary>
	public partial class LS2100DownloadWizard : Wizard
	{
		#region Variables

		private  ILS2100Device					m_Device;
		private  ObjectToDownloadInfoArrayAssociation m_DownloadInfo;
	    	 
		#endregion
		#region Functions

		/// <summary>
		/// Constructor called by LS2100Device object.
		/// </summary>
		/// <param name="device">selected LS2100</param>
		public LS2100DownloadWizard(ILS2100Device device) 
		{
			InitializeComponent();

			m_Device = device;
			m_DownloadInfo = new ObjectToDownloadInfoArrayAssociation();
		 
			AddPage(new LS2100DeviceDownloadWizardIntroPage(this));
			AddPage(new LS2100DeviceDownloadWizardSelectPage(this));
			AddPage(new LS2100DeviceDownloadWizardCaveatPage(this));
			AddPage(new LS2100DeviceDownloadWizardDownloadPage(this));
		}

		private void LS2100DeviceDownloadWizard_Load(object sender, System.EventArgs e)
		{
			// Each channel of the device gets its own entry, so the array length equals the
			// redundancy count. Every entry starts as needing offline app code, and the download
			// pages work from that state.
			m_DownloadInfo[m_Device] = new DownloadInfo[m_Device.Redundancy];
			for ( int controller = 0; controller < m_Device.Redundancy; controller++ )
			{
				this.m_DownloadInfo[m_Device][controller] = new DownloadInfo();
				this.m_DownloadInfo[m_Device][controller].NeedsOfflineAppCode = NeedsDownloadState.Always;
			}
		}

		#region Properties

		internal ILS2100Device Device
		{
			get { return m_Device; }
		}
	
		public ObjectToDownloadInfoArrayAssociation DownloadInfo
		{
			get { return m_DownloadInfo; }
		}

		public int ItemsAppCodeDownloaded
		{
			get 
			{
				int successfulDownloads = 0;

				// The count covers every channel of every device key in the association. With two
				// redundant channels and both downloaded, the result is 2.
				foreach ( DownloadInfo[] infosArray in m_DownloadInfo.Values )
				{
					foreach ( DownloadInfo info in infosArray )
					{
						if ( info.AppCodeDownloaded )
						{
							successfulDownloads++;
						}
					}
				}

				return successfulDownloads;
			}
		}


		public int ConnectedChannel()
		{
			int channel = 0;

			// The channel is the one the network adapter maps from the device's current connection
			// address. Only the first adapter is asked, and the result stays 0 when there is none.
			IPAddress address = m_Device.DeviceConnection.IPAddress;
			INetworkAdapter networkAdapter = m_Device.NetworkAdapters[0];
			
			if ( networkAdapter != null )
				channel = networkAdapter.ChannelNumber(address);
	   
			return channel;
		}

		#endregion
		#region Overrides

		protected override bool OnHelp()
		{
			// This sends F1 so the help keyword set in OnLoad opens the DownloadWizard topic.
			SendKeys.Send("{F1}");
			return base.OnHelp();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// set F1 wizard help
			IComponentFrameWnd frameWnd = Owner as IComponentFrameWnd;
			if ( frameWnd != null )
			{
				this.WizardHelpProvider.HelpNamespace = frameWnd.LocalizedHelpFileName();
				this.WizardHelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
				this.WizardHelpProvider.SetHelpKeyword(this, "DownloadWizard.htm");
			}

			// This rebuilds the same per-channel array that the Load handler builds. Any results
			// stored under this device before this point are replaced with fresh entries.
			m_DownloadInfo[m_Device] = new DownloadInfo[m_Device.Redundancy];
			for ( int controller = 0; controller < m_Device.Redundancy; controller++ )
			{
				this.m_DownloadInfo[m_Device][controller] = new DownloadInfo();
				this.m_DownloadInfo[m_Device][controller].NeedsOfflineAppCode = NeedsDownloadState.Always;
			}
		}

		protected override bool OnFinish()
		{
			try
			{
				// If the base wizard refuses to finish, the method returns false before anything
				// is saved.
				if ( !base.OnFinish() )
				{
					return false;
				}

				bool anyAppCodeDownloaded = false;

				//  saving if any app codes were downloaded
				foreach ( DownloadInfo info in m_DownloadInfo[m_Device] )
				{
					if ( info.AppCodeDownloaded )
					{
						anyAppCodeDownloaded = true;
					}
				}

				if ( anyAppCodeDownloaded )
				{
					// this will just save the .gcs file
					((ISystemComponentInternal)m_Device).SaveRootFileOnly();
				}
			}
			catch (Exception exception)
			{
				ExceptionMessageBox.Show(this, exception);
				// The error is always shown first. A GEFatalException is then rethrown to the
				// caller, while any other exception lets the wizard finish and return true.
				if ( exception is QuataTro.Automation.GEFatalException )
				{
					throw;
				}
			}

			return true;
		}

		#endregion
		#endregion
	} 


	/// <summary>
	/// Association of objects to DownloadInfo.
	/// </summary>
	public class ObjectToDownloadInfoArrayAssociation	: DictionaryBase
	{
		#region Members
		/// <summary>
		/// Indexer
		/// </summary>
		public virtual DownloadInfo[] this[object key]
		{
			set {Dictionary[key] = value;}
			// The cast means a stored value that is not a DownloadInfo array throws
			// InvalidCastException. A missing key gives null.
			get {return (DownloadInfo[])Dictionary[key];}
		}

		/// <summary>
		/// Add entry
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public virtual void Add(object key, DownloadInfo[] value) 
		{
			Dictionary.Add(key, value);
		}

		/// <summary>
		/// Contains
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public virtual bool Contains(object key) 
		{
			return Dictionary.Contains(key);
		}

		/// <summary>
		/// ContainsKey
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public virtual bool ContainsKey(object key) 
		{
			return Dictionary.Contains(key);
		}

		/// <summary>
		/// ContainsValue
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual bool ContainsValue(DownloadInfo[] value)
		{
			foreach ( DownloadInfo[] val in Dictionary.Values )
			{
				// Arrays are matched by reference, not by their contents.
				if ( val == value )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Remove
		/// </summary>
		/// <param name="key"></param>
		public virtual void Remove(object key) 
		{
			Dictionary.Remove(key);
		}

		/// <summary>
		/// Keys
		/// </summary>
		/// <returns></returns>
		public virtual ICollection Keys 
		{
			get {return Dictionary.Keys;}
		}
 
		/// <summary>
		/// Values
		/// </summary>
		/// <returns></returns>
		public virtual ICollection Values 
		{ 
			get {return Dictionary.Values;}
		}
		#endregion
	}
}
