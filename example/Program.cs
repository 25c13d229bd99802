// The start: a short host program that does the host's part for the LS2100 plug-in and no more.
//   new <workdir>            runs the creation wizard on a workspace whose system works in <workdir>
//   open <workdir> <device>  opens the device editor window on that device
using System;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.Util;
using QuataTro.UI.LS2100;

namespace LS2100.Example
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 2 || (args[0] != "new" && args[0] != "open") || (args[0] == "open" && args.Length < 3))
			{
				Console.Error.WriteLine("usage: LS2100.Example.exe new <workdir> | open <workdir> <device>");
				return 2;
			}
			LS2100System sys = new LS2100System(args[1]);
			Workspace workspace = new Workspace(sys);
			IOptionsData[] options = LS2100ComponentProxy.GetOptions();
			foreach (OptionsData option in options)
				option.Load();
			workspace.SystemOptions = options;

			if (args[0] == "new")
			{
				IDevice device = LS2100ComponentProxy.CreateNewComponent(workspace);
				Console.WriteLine(device == null ? "Cancelled" : "Created " + ((ILS2100Device)device).Name);
				return device == null ? 1 : 0;
			}

			LS2100ComponentProxy proxy = new LS2100ComponentProxy();
			proxy.Initialize(sys.GetDeviceInfo(args[2]));
			LS2100FrameWnd frame = new LS2100FrameWnd();
			frame.InitializeView(null, workspace, proxy);
			Application.Run(frame);
			return 0;
		}
	}
}
