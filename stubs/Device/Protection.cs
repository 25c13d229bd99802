// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuataTro.Util;

namespace QuataTro.Automation
{
	/// <summary>
	/// Password protection of a device: each access right may have a password; a right without
	/// one is always granted, a right with one once its password was given.
	/// </summary>
	public class Protection
	{
		private Dictionary<AccessRight, string> m_Passwords = new Dictionary<AccessRight, string>();
		private List<AccessRight> m_Authorized = new List<AccessRight>();

		public event AuthorizedEventHandler Authorized;

		public bool CanAccess(AccessRight right)
		{
			return Password(right).Length == 0 || m_Authorized.Contains(right);
		}

		/// <summary>
		/// With prompt, asks for the password until it matches (raising Authorized) or the user
		/// cancels (GEException ProtectionAuthorizeCancelled).
		/// </summary>
		public bool CanAccess(AccessRight right, bool prompt)
		{
			if (CanAccess(right))
				return true;
			if (!prompt)
				return false;

			string text = GlobalResources.EnterFullAccessPassword;
			while (true)
			{
				using (PasswordDialog dialog = new PasswordDialog(text))
				{
					if (dialog.ShowDialog() != DialogResult.OK)
						throw new GEException(ExceptionResources.ProtectionAuthorizeCancelled);
					if (dialog.Password == Password(right))
						break;
				}
				text = GlobalResources.IncorrectPassword + " " + GlobalResources.EnterFullAccessPassword;
			}

			m_Authorized.Add(right);
			if (Authorized != null)
				Authorized(this, new AuthorizedEventArgs(right));
			return true;
		}

		/// <summary>Forgets every password given so far.</summary>
		public void RestoreProtection()
		{
			m_Authorized.Clear();
		}

		/// <summary>The password of a right ("" when it has none).</summary>
		internal string Password(AccessRight right)
		{
			string password;
			return m_Passwords.TryGetValue(right, out password) ? password : "";
		}

		internal void SetPassword(AccessRight right, string password)
		{
			m_Passwords[right] = password ?? "";
			m_Authorized.Remove(right);
		}
	}

	/// <summary>The user-defined attributes of a device (name and value).</summary>
	public class DeviceAttributeList : IDeviceAttributeList, IUserAttributeList
	{
		private List<DeviceAttribute> m_Items = new List<DeviceAttribute>();
		private SymbolList m_Symbols;
		private Protection m_Protection;

		internal DeviceAttributeList(Protection protection)
		{
			m_Protection = protection;
			m_Symbols = new SymbolList(m_Items);
		}

		public ISymbolList Symbols
		{
			get { return m_Symbols; }
		}

		public IAttribute this[string name]
		{
			get { return Find(name); }
		}

		public Protection Protection
		{
			get { return m_Protection; }
		}

		/// <summary>
		/// Adds an attribute: a DeviceAttribute as it is, otherwise a new one named by the argument
		/// (text) or "AttributeN".
		/// </summary>
		public object AddSymbol(object obj)
		{
			DeviceAttribute attribute = obj as DeviceAttribute;
			if (attribute == null)
			{
				string name = obj as string;
				for (int n = m_Items.Count + 1; string.IsNullOrEmpty(name) || Find(name) != null; n++)
					name = "Attribute" + n;
				attribute = new DeviceAttribute(name, "");
			}
			if (!m_Items.Contains(attribute))
				m_Items.Add(attribute);
			return attribute;
		}

		public void RemoveSymbol(object obj)
		{
			m_Items.Remove(obj as DeviceAttribute);
		}

		internal DeviceAttribute Find(string name)
		{
			foreach (DeviceAttribute a in m_Items)
			{
				if (a.Name == name)
					return a;
			}
			return null;
		}

		internal List<DeviceAttribute> Items
		{
			get { return m_Items; }
		}
	}

	public class DeviceAttribute : IDeviceAttribute, IAttribute, IConfigurableSymbol
	{
		private string m_Name;
		private string m_Value;

		internal DeviceAttribute(string name, string value)
		{
			m_Name = name;
			m_Value = value;
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public string Value
		{
			get { return m_Value; }
			set { m_Value = value ?? ""; }
		}
	}
}
