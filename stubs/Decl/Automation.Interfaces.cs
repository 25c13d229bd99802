// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Net;

namespace QuataTro.Automation
{
	#region Errors and build

	public interface ILocatable
	{
	}

	public interface IErrorContext
	{
		void ReportError(object location, ErrorType type, string message);
		int Errors { get; }
		int Warnings { get; }
		bool HasError { get; }
		/// <summary>The reported items (IErrorContextItem), in order.</summary>
		IEnumerable Items { get; }
	}

	public interface IErrorContextItem
	{
		ErrorType Type { get; }
		object Location { get; }
		string Message { get; }
	}

	public interface IBuildContext : IErrorContext, IDisposable
	{
		void CloseLog(string directory);
		string BuildRootFolder { get; }
	}

	public interface ICommandReturn
	{
		bool OK { get; }
		string Message { get; }
	}

	#endregion

	#region System and components

	public interface ISystemComponent
	{
	}

	public interface ISystem
	{
		IComponentDescriptor GetComponentDescriptor(string name, ComponentType type);
		ISystemComponent AddDevice(IComponentDescriptor descriptor);
		void DeleteDevice(string name);
		ISystemComponent OpenDevice(string name, IErrorContext errorContext, object refer);
		string WorkingDirectory { get; }
		Repository RepositoryReaderWriter { get; }
	}

	public interface IComponentDescriptor
	{
		string Version { get; set; }
	}

	public interface IMultiProductComponentDescriptor : IComponentDescriptor
	{
		/// <summary>The product types (IProductTypeInfo).</summary>
		IEnumerable ProductTypesInfo { get; }
		void SetVersions(QuataTro.Config.ProductDef.IProductTypeInfo info);
		string Name { get; set; }
		string SubType { set; }
	}

	public interface IDeviceInfo
	{
		ComponentType DeviceType { get; }
		string Name { get; }
		Locator Location { get; }
	}

	public interface IApplicationRevision
	{
		TimeType RunningMinorRev { get; }
		TimeType ActiveFlashMinorRev { get; }
		TimeType RunningMajorRev { get; }
		TimeType ActiveFlashMajorRev { get; }
	}

	#endregion

	#region Devices

	public interface IDevice
	{
		QuataTro.Comm.Controller.DeviceConnection DeviceConnection { get; }
		NetworkAdapterList NetworkAdapters { get; }
	}

	public interface IDspDevice
	{
		DspConfiguration DspConfig { get; }
		IAdlDspCommandConnection DspCommandConnection { get; }
	}

	public interface ILS2100Device : IDevice, IDspDevice, ISystemComponent
	{
		string Name { get; set; }
		string ProductVersion { get; }
		string ProductSubType { get; }
		string WorkingDirectory { get; }
		IErrorContext ErrorContext { get; set; }
		void Save();
		/// <summary>The optional libraries (IBlockLibraryInfo) of the device's version.</summary>
		ArrayList OptionalLibraries { get; }
		LibraryList Libraries { get; }
		int Redundancy { get; }
		string ChannelName(int channel);
		Locator Location { get; }
		CommType CommType { get; }
		TimeType MajorRevision { get; }
		TimeType MinorRevision { get; }
		ISymbolList Symbols { get; }
		IControlState[] ControlStates { get; }
		IReasonCode[] ReasonCodes { get; }
		QuataTro.Util.Tristate DeviceChecksumsAreEqual();
		ComponentType DeviceType { get; }
		string ProductHelpFile();
		void Upgrade(string version, IErrorContext ec);
		object[] AdvancedDiagnosticCommands();
		bool CanAccess(AccessRight right, bool prompt);
		DdrList DynamicDataRecorders { get; }
		void Build(ref IBuildContext context);
		void Validate(ref IErrorContext ec);
		IEgdConfig EgdConfig { get; }
		bool HasActiveFaults();
		ISystem TheSystem { get; }
		bool DownloadDdrConfig(IErrorContext ec);
		object Programs { get; }
		void ClearMajorRevision();
		NtpConfiguration NTPConfig { get; }
		IDeviceAttributeList DeviceAttributes { get; }
		Protection Protection { get; }
		object ReqInfo { get; }
		IVmeIoInterface DeviceVmeIoInterface { get; }
	}

	public interface INetworkAdapter
	{
		IPAddress GetIPAddress(int channel);
		int ChannelNumber(IPAddress address);
		void Validate(ref IErrorContext ec);
		string SubnetMask { get; }
		NetworkInfo Network { get; }
		string NetworkName { get; }
		int AdapterNumber { get; }
	}

	public interface IControlState
	{
		/// <summary>Upper-case hex text such as "DA".</summary>
		string Code { get; }
		string Name { get; }
	}

	public interface IReasonCode
	{
		int Code { get; }
		string Reason { get; }
		string Help { get; }
	}

	public interface IEgdConfig
	{
		void PublishProducedData(IBuildContext context);
	}

	#endregion

	#region Symbols and variables

	public interface ISymbol
	{
	}

	public interface ISymbolList
	{
		object this[string name] { get; }
	}

	/// <summary>A variable; Address is shared by controller and DSP variables.</summary>
	public interface IVariable
	{
		string Name { get; }
		string Address { get; }
	}

	public interface IControllerVariable : IVariable
	{
	}

	public interface IDspVariable : IVariable
	{
		string ScaledValue(ILiveValueSample sample);
		string ScaleGroup { get; }
		string LongName { get; }
		string DataType { get; }
	}

	public interface IDspParameter
	{
		bool Patched { get; }
		string Value { get; }
		bool IsPointer { get; }
		IDspVariable GetPointerVar();
	}

	/// <summary>Enumerates IDspParameter.</summary>
	public interface IDspParameterList : IEnumerable
	{
		IDspParameter this[string name] { get; }
	}

	public interface IDspVariableList
	{
		IDspVariable this[string name] { get; }
	}

	public interface IDspScaleGroup
	{
		string BaseParameter { get; }
	}

	public interface IDspMetaFile
	{
		string Name { get; }
	}

	#endregion

	#region Attributes

	public interface IDeviceAttributeList
	{
		Protection Protection { get; }
	}

	public interface IUserAttributeList
	{
		ISymbolList Symbols { get; }
		IAttribute this[string name] { get; }
		object AddSymbol(object obj);
		void RemoveSymbol(object obj);
	}

	public interface IAttribute
	{
	}

	public interface IDeviceAttribute
	{
		string Name { get; }
	}

	public interface IConfigurableSymbol
	{
		string Name { get; }
	}

	public interface IRequisitionInfo
	{
	}

	public interface IVmeIoVariable
	{
		string Category { get; }
	}

	public interface IVmeIoInterface
	{
		ISymbolList Symbols { get; }
	}

	#endregion

	#region Live data and connections

	public interface ILiveValueSample
	{
		double ToDouble(int index);
		long ToInt64(int index);
		bool ToBool(int index);
		ILiveClientVar LiveVar { get; }
		SampleFlagType SampleFlag { get; }
	}

	public interface ILiveClientVar
	{
		ILiveValueSample GetCurrentValue();
		object Variable { get; }
		object ClientHandle { get; set; }
	}

	public interface ILiveClientList
	{
		ILiveClientVar Add(IVariable variable);
		void Start(int periodMs);
		ILiveValueSample[] GetCurrentValues();
	}

	public interface IAdlDspCommandConnection
	{
		bool IsConnected { get; }
		void Disconnect();
		ICommandReturn ControlCommand(AdlControlCmd cmd, object data, bool wait);
		ICommandReturn ControlCommand(AdlControlCmd cmd, object data);
		ICommandReturn ReadCatalogInfo(out QuataTro.Comm.ICatalogInfo info);
		ICommandReturn ReadRevisionInfo(out string type, out string version, out DateTime date);
		ICommandReturn ReadBootMonitorRevision(out string monitor, out string version, out DateTime date);
		ICommandReturn ReadOneItem(AdlMemoryType memType, uint address, object dataType, ref object value);
		QuataTro.Comm.Controller.LiveData LiveData { get; }
		bool PingOnConnect { set; }
	}

	public interface IComboDeviceConnection
	{
		void SuspendLiveData();
		bool SuppressConnectionEvents { set; }
		IAdlDspCommandConnection DspCommandConnection { get; }
		event ConnectionWarningEvent ConnectionWarningEvent;
		event ConnectionEvent ConnectionEvent;
	}

	#endregion
}
