// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.IO;
using System.Text;
using QuataTro.Automation;

namespace QuataTro.Util
{
	/// <summary>One reported message.</summary>
	public class ErrorContextItem : IErrorContextItem
	{
		private ErrorType m_Type;
		private object m_Location;
		private string m_Message;

		public ErrorContextItem(object location, ErrorType type, string message)
		{
			m_Location = location;
			m_Type = type;
			m_Message = message ?? "";
		}

		public ErrorType Type
		{
			get { return m_Type; }
		}

		public object Location
		{
			get { return m_Location; }
		}

		public string Message
		{
			get { return m_Message; }
		}
	}

	/// <summary>
	/// Collects reported messages in order and counts errors and warnings. Reports may come from
	/// worker threads; Changed is raised on the reporting thread.
	/// </summary>
	public class ErrorContext : IErrorContext
	{
		private ArrayList m_Items = new ArrayList();
		private int m_Errors;
		private int m_Warnings;

		public event EventHandler Changed;

		#region IErrorContext

		public void ReportError(object location, ErrorType type, string message)
		{
			lock (m_Items)
			{
				m_Items.Add(new ErrorContextItem(location, type, message));
				if (type == ErrorType.Error || type == ErrorType.Fatal || type == ErrorType.NonFatal)
				{
					m_Errors++;
				}
				else if (type == ErrorType.Warning)
				{
					m_Warnings++;
				}
			}
			EventHandler handler = Changed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>Count of Error, Fatal and NonFatal items.</summary>
		public int Errors
		{
			get { lock (m_Items) { return m_Errors; } }
		}

		public int Warnings
		{
			get { lock (m_Items) { return m_Warnings; } }
		}

		public bool HasError
		{
			get { return Errors > 0; }
		}

		/// <summary>A copy of the items (IErrorContextItem), in the order reported.</summary>
		public IEnumerable Items
		{
			get { lock (m_Items) { return new ArrayList(m_Items); } }
		}

		#endregion
	}

	/// <summary>The error context of one build, with its temporary build folder and its log.</summary>
	public class BuildContext : ErrorContext, IBuildContext
	{
		private string m_BuildRootFolder;

		private BuildContext(string buildRootFolder)
		{
			m_BuildRootFolder = buildRootFolder;
		}

		/// <summary>A build context working in path, or in a new temporary folder when path is null.</summary>
		public static BuildContext Create(string path)
		{
			if (path == null)
			{
				path = Path.Combine(Path.GetTempPath(), "Build_" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(path);
			}
			return new BuildContext(path);
		}

		public string BuildRootFolder
		{
			get { return m_BuildRootFolder; }
		}

		/// <summary>Writes every reported message to directory\Build.log.</summary>
		public void CloseLog(string directory)
		{
			StringBuilder log = new StringBuilder();
			foreach (IErrorContextItem item in Items)
			{
				log.AppendLine(item.Type.ToString() + ": " + item.Message);
			}
			Directory.CreateDirectory(directory);
			File.WriteAllText(Path.Combine(directory, "Build.log"), log.ToString());
		}

		public void Dispose()
		{
		}
	}
}
