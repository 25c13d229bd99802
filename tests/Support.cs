using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using Xunit;

// WinForms under Mono and the modal-window answering below need one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LS2100.Tests
{
	/// <summary>
	/// Answers the modal windows that a path under test opens: a timer on the test's own thread
	/// finds each modal form, records its caption and text, and closes it with the given answer.
	/// A window of another thread (the download scan's) is closed on its own thread, which also
	/// wakes that thread's message loop.
	/// </summary>
	internal sealed class ModalAnswer : IDisposable
	{
		private readonly Timer m_Timer = new Timer();
		private readonly Func<Form, DialogResult> m_Answer;
		private readonly List<Form> m_Posted = new List<Form>();
		public readonly List<string> Seen = new List<string>();

		public ModalAnswer(DialogResult answer) : this(f => answer) { }

		public ModalAnswer(Func<Form, DialogResult> answer)
		{
			m_Answer = answer;
			m_Timer.Interval = 50;
			m_Timer.Tick += delegate
			{
				List<Form> forms;
				try
				{
					forms = new List<Form>(Application.OpenForms.Cast());
				}
				catch (InvalidOperationException)
				{
					return; // another thread opened or closed a form meanwhile: the next tick looks again
				}
				foreach (Form form in forms)
				{
					if (!form.Modal || !form.Visible || m_Posted.Contains(form))
						continue;
					Seen.Add(TextOf(form));
					DialogResult result = m_Answer(form);
					if (!form.InvokeRequired)
						form.DialogResult = result;
					else
					{
						m_Posted.Add(form);
						form.BeginInvoke((MethodInvoker)delegate { form.DialogResult = result; });
					}
				}
			};
			m_Timer.Start();
		}

		/// <summary>The form's caption and, for a message box, its message.</summary>
		public static string TextOf(Form form)
		{
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return form.Text + "|" + (field != null ? field.GetValue(form) as string : "");
		}

		public void Dispose()
		{
			m_Timer.Stop();
			m_Timer.Dispose();
		}
	}

	/// <summary>Finds the controls a test drives, as a user would find them on screen.</summary>
	internal static class Ui
	{
		/// <summary>The first control of type T below parent (depth first) that matches.</summary>
		public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T;
				if (found != null && (match == null || match(found)))
					return found;
				found = Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>The first control of type T below parent with that name.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			return Find<T>(parent, c => c.Name == name);
		}
	}

	internal static class FormCollectionExtensions
	{
		public static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms)
				yield return form;
		}
	}

	/// <summary>A fresh system in a temporary folder, as the start program builds it.</summary>
	internal sealed class TempSystem : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "ls2100-" + Guid.NewGuid().ToString("N"));
		public readonly LS2100System Sys;
		public readonly Workspace Workspace;

		public TempSystem()
		{
			Directory.CreateDirectory(Folder);
			Sys = new LS2100System(Folder);
			Workspace = new Workspace(Sys);
		}

		/// <summary>Adds a device of the given version, as the creation wizard's first page does.</summary>
		public ILS2100Device AddDevice(string name, string version = "V01.00.000")
		{
			IMultiProductComponentDescriptor descriptor = Sys.GetComponentDescriptor("", ComponentType.Creation) as IMultiProductComponentDescriptor;
			foreach (QuataTro.Config.ProductDef.IProductTypeInfo info in descriptor.ProductTypesInfo)
			{
				descriptor.SetVersions(info);
				descriptor.SubType = Path.GetFileName(info.ProductDirectory);
				break;
			}
			descriptor.Name = name;
			descriptor.Version = version;
			ILS2100Device device = (ILS2100Device)Sys.AddDevice(descriptor);
			device.Save();
			return device;
		}

		/// <summary>Writes the controller stand-in's state file beside the device.</summary>
		public void WriteController(ILS2100Device device, params string[] lines)
		{
			File.WriteAllLines(Path.Combine(device.WorkingDirectory, "controller.txt"), lines);
		}

		public void Dispose()
		{
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
