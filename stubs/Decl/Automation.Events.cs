// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.ComponentModel;

namespace QuataTro.Automation
{
	public delegate void AuthorizedEventHandler(object sender, AuthorizedEventArgs e);

	public delegate void ConnectionWarningEvent(object sender, string message, CancelEventArgs ea);

	public delegate void ConnectionEvent(object sender, ConnectionEventData eventData);

	public class AuthorizedEventArgs : EventArgs
	{
		private AccessRight m_Right;

		public AuthorizedEventArgs(AccessRight right)
		{
			m_Right = right;
		}

		public AccessRight Right
		{
			get { return m_Right; }
		}
	}

	/// <summary>What a connection event reports; Exception is null when nothing failed.</summary>
	public class ConnectionEventData
	{
		private Exception m_Exception;

		public ConnectionEventData(Exception exception)
		{
			m_Exception = exception;
		}

		public Exception Exception
		{
			get { return m_Exception; }
		}
	}
}
