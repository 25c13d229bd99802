// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using QuataTro.DocumentView;

namespace QuataTro.Util
{
	/// <summary>
	/// Shows an object's properties in a PropertyGrid: the public properties of simple types (text,
	/// numbers, enums, revisions, addresses) of the given type (an interface with its base
	/// interfaces, or a class) and of the object's own class, named from the resources with
	/// "&lt;TypeName&gt;&lt;Property&gt;DisplayName" (also Category and Description), falling back to the
	/// property name. A property is read-only when the object has no setter for it. Edits raise
	/// ValueChanging first (dataObject is passed as a one-element object[]) and are recorded in the
	/// document's change tracking.
	/// </summary>
	public class PropGridDataObjectProxy : ICustomTypeDescriptor
	{
		#region Fields

		private object m_DataObject;
		private ResourceManager m_Resources;
		private IWorkspace m_Workspace;
		private Type m_Type;
		private bool m_OptionsKeys;
		private PropertyEditorCreateHandler m_EditorHandler;

		public event PropertyEditorValueChangingHandler ValueChanging;

		#endregion

		public PropGridDataObjectProxy(object dataObject, ResourceManager resources, IWorkspace workspace, Type type)
		{
			m_DataObject = dataObject;
			m_Resources = resources;
			m_Workspace = workspace;
			m_Type = type ?? dataObject.GetType();
		}

		/// <summary>A proxy for an options page: the option properties, named by the bare property name.</summary>
		internal static PropGridDataObjectProxy ForOptions(OptionsData options, ResourceManager resources)
		{
			PropGridDataObjectProxy proxy = new PropGridDataObjectProxy(options, resources, null, options.GetType());
			proxy.m_OptionsKeys = true;
			return proxy;
		}

		public PropertyEditorCreateHandler EditorHandler
		{
			set { m_EditorHandler = value; }
		}

		public override string ToString()
		{
			return m_DataObject == null ? "" : m_DataObject.ToString();
		}

		#region Helpers shared with the grids

		/// <summary>The resource text for key, or null.</summary>
		internal static string GetText(ResourceManager resources, string key)
		{
			if (resources == null)
				return null;
			try
			{
				return resources.GetString(key);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		/// <summary>The public readable, browsable, non-indexed properties of type (with base interfaces).</summary>
		internal static List<PropertyInfo> PublicProperties(Type type)
		{
			List<Type> types = new List<Type>();
			types.Add(type);
			if (type.IsInterface)
				types.AddRange(type.GetInterfaces());
			List<PropertyInfo> result = new List<PropertyInfo>();
			List<string> names = new List<string>();
			foreach (Type t in types)
			{
				foreach (PropertyInfo info in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (names.Contains(info.Name) || info.GetGetMethod() == null || info.GetIndexParameters().Length > 0)
						continue;
					BrowsableAttribute browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(info, typeof(BrowsableAttribute));
					if (browsable != null && !browsable.Browsable)
						continue;
					names.Add(info.Name);
					result.Add(info);
				}
			}
			return result;
		}

		/// <summary>The display text of a property: "&lt;TypeName&gt;&lt;Property&gt;&lt;suffix&gt;" for the declaring type, then for type, then for the declaring type's interfaces.</summary>
		internal static string PropertyText(ResourceManager resources, Type type, PropertyInfo info, string suffix)
		{
			string text = GetText(resources, info.DeclaringType.Name + info.Name + suffix);
			if (text == null && info.DeclaringType != type)
				text = GetText(resources, type.Name + info.Name + suffix);
			foreach (Type iface in info.DeclaringType.GetInterfaces())
			{
				if (text == null)
					text = GetText(resources, iface.Name + info.Name + suffix);
			}
			return text;
		}

		/// <summary>The public setter of the property on the runtime object, else the declared one, else null.</summary>
		internal static PropertyInfo FindSetter(object obj, PropertyInfo declared)
		{
			PropertyInfo runtime = null;
			try
			{
				runtime = obj.GetType().GetProperty(declared.Name, BindingFlags.Public | BindingFlags.Instance);
			}
			catch (AmbiguousMatchException)
			{
			}
			if (runtime != null && runtime.GetSetMethod() != null && runtime.GetIndexParameters().Length == 0)
				return runtime;
			return declared.GetSetMethod() != null ? declared : null;
		}

		/// <summary>Sets the property, passing on the setter's own exception.</summary>
		internal static void SetProperty(PropertyInfo setter, object obj, object value)
		{
			try
			{
				setter.SetValue(obj, value, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
			}
		}

		/// <summary>True for the types a property grid row shows as text: primitives, enums, strings, revisions and addresses.</summary>
		internal static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) ||
				type == typeof(QuataTro.Automation.TimeType) || type == typeof(IPAddress);
		}

		/// <summary>
		/// The rows of the grid: the simple properties of the given type, then those of the object's
		/// own class that the type does not declare.
		/// </summary>
		private List<PropertyInfo> GridProperties()
		{
			List<PropertyInfo> result = PublicProperties(m_Type);
			if (m_DataObject != null && m_DataObject.GetType() != m_Type)
			{
				foreach (PropertyInfo info in PublicProperties(m_DataObject.GetType()))
				{
					if (!result.Exists(delegate(PropertyInfo p) { return p.Name == info.Name; }))
						result.Add(info);
				}
			}
			result.RemoveAll(delegate(PropertyInfo p) { return !IsSimple(p.PropertyType); });
			return result;
		}

		/// <summary>The converter for a property type; IPAddress converts with IPAddress.Parse.</summary>
		internal static TypeConverter ConverterFor(Type type)
		{
			if (type == typeof(IPAddress))
				return new IPAddressConverter();
			return TypeDescriptor.GetConverter(type);
		}

		#endregion

		#region Edits

		private object CreateEditor(string propertyName)
		{
			if (m_EditorHandler == null)
				return null;
			return m_EditorHandler(new object[] { m_DataObject }, propertyName);
		}

		private void SetValue(PropertyInfo info, PropertyInfo setter, object value)
		{
			object oldValue = info.GetValue(m_DataObject, null);
			CancelEventArgs ea = new CancelEventArgs();
			if (ValueChanging != null)
				ValueChanging(this, new object[] { m_DataObject }, info.Name, value, ea);
			if (ea.Cancel)
				return;
			SetProperty(setter, m_DataObject, value);
			IDocument document = m_Workspace as IDocument;
			if (document != null && document.CTS != null)
				document.CTS.RecordPropertyChange(m_DataObject, info.Name, oldValue, value);
		}

		#endregion

		#region ICustomTypeDescriptor

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			List<PropertyInfo> exclude = m_OptionsKeys ? PublicProperties(typeof(OptionsData)) : new List<PropertyInfo>();
			foreach (PropertyInfo info in GridProperties())
			{
				if (exclude.Exists(delegate(PropertyInfo p) { return p.Name == info.Name; }))
					continue;
				string name, category, description;
				if (m_OptionsKeys)
				{
					name = GetText(m_Resources, info.Name);
					category = null;
					description = GetText(m_Resources, info.Name + "Description");
				}
				else
				{
					name = PropertyText(m_Resources, m_Type, info, "DisplayName");
					category = PropertyText(m_Resources, m_Type, info, "Category");
					description = PropertyText(m_Resources, m_Type, info, "Description");
				}
				list.Add(new ProxyPropertyDescriptor(this, info, FindSetter(m_DataObject, info), name ?? info.Name, category, description));
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public AttributeCollection GetAttributes()
		{
			return AttributeCollection.Empty;
		}

		public string GetClassName()
		{
			return m_DataObject == null ? m_Type.Name : m_DataObject.GetType().Name;
		}

		public string GetComponentName()
		{
			return null;
		}

		public TypeConverter GetConverter()
		{
			return new TypeConverter();
		}

		public EventDescriptor GetDefaultEvent()
		{
			return null;
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return null;
		}

		public object GetEditor(Type editorBaseType)
		{
			return null;
		}

		public EventDescriptorCollection GetEvents()
		{
			return EventDescriptorCollection.Empty;
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return EventDescriptorCollection.Empty;
		}

		#endregion

		#region Property descriptor

		private class ProxyPropertyDescriptor : PropertyDescriptor
		{
			private PropGridDataObjectProxy m_Proxy;
			private PropertyInfo m_Info;
			private PropertyInfo m_Setter;
			private string m_DisplayName;
			private string m_Category;
			private string m_Description;

			public ProxyPropertyDescriptor(PropGridDataObjectProxy proxy, PropertyInfo info, PropertyInfo setter, string displayName, string category, string description)
				: base(info.Name, null)
			{
				m_Proxy = proxy;
				m_Info = info;
				m_Setter = setter;
				m_DisplayName = displayName;
				m_Category = category;
				m_Description = description;
			}

			public override string DisplayName
			{
				get { return m_DisplayName; }
			}

			public override string Category
			{
				get { return m_Category ?? base.Category; }
			}

			public override string Description
			{
				get { return m_Description ?? ""; }
			}

			public override Type ComponentType
			{
				get { return typeof(PropGridDataObjectProxy); }
			}

			public override Type PropertyType
			{
				get { return m_Info.PropertyType; }
			}

			public override bool IsReadOnly
			{
				get { return m_Setter == null; }
			}

			public override TypeConverter Converter
			{
				get { return ConverterFor(m_Info.PropertyType); }
			}

			public override object GetEditor(Type editorBaseType)
			{
				object editor = m_Proxy.CreateEditor(Name);
				if (editor != null && editorBaseType.IsInstanceOfType(editor))
					return editor;
				return base.GetEditor(editorBaseType);
			}

			public override object GetValue(object component)
			{
				try
				{
					return m_Info.GetValue(m_Proxy.m_DataObject, null);
				}
				catch (Exception)
				{
					return null;
				}
			}

			public override void SetValue(object component, object value)
			{
				if (m_Setter == null)
					return;
				m_Proxy.SetValue(m_Info, m_Setter, value);
				OnValueChanged(component, EventArgs.Empty);
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
		}

		#endregion
	}

	/// <summary>Converts between text and System.Net.IPAddress.</summary>
	internal class IPAddressConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
				return text.Trim().Length == 0 ? null : IPAddress.Parse(text.Trim());
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return value == null ? "" : value.ToString();
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>The property grid used by the editors.</summary>
	public class PropertyGridEx : PropertyGrid
	{
		public PropertyGridEx()
		{
		}
	}

	#region Property editors

	/// <summary>Shared prompt of the text-based property editors.</summary>
	internal static class EditorPrompt
	{
		/// <summary>
		/// Asks for a new text for the property and converts it to the property type; the old value
		/// is kept on Cancel or when <paramref name="accept"/> refuses the text.
		/// </summary>
		public static object Edit(ITypeDescriptorContext context, object value, bool multiline, bool masked, Predicate<string> accept)
		{
			PropertyDescriptor pd = context == null ? null : context.PropertyDescriptor;
			string title = pd == null ? "Edit" : pd.DisplayName;
			using (Form form = new Form())
			{
				form.Text = title;
				form.ClientSize = new System.Drawing.Size(360, multiline ? 200 : 90);
				TextBox box = new TextBox();
				box.Multiline = multiline;
				if (masked)
					box.PasswordChar = '*';
				else if (value != null)
					box.Text = pd != null ? pd.Converter.ConvertToString(value) : value.ToString();
				box.SetBounds(12, 12, 336, multiline ? 140 : 20);
				form.Controls.Add(box);
				DialogButtons.AddOkCancel(form, true);
				if (multiline)
					form.AcceptButton = null;
				if (form.ShowDialog() != DialogResult.OK)
					return value;
				string text = box.Text;
				if (accept != null && !accept(text))
				{
					MessageBox.Show(String.Format("'{0}' is not a valid value.", text), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return value;
				}
				if (pd == null || pd.PropertyType == typeof(string) || pd.PropertyType == typeof(object))
					return text;
				return pd.Converter.ConvertFromString(text);
			}
		}
	}

	/// <summary>Edits a text property in a multi-line box.</summary>
	public class UITextEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return EditorPrompt.Edit(context, value, true, false, null);
		}
	}

	/// <summary>Asks for a new protection password (masked).</summary>
	public class UIProtectionPasswordEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return EditorPrompt.Edit(context, value, false, true, null);
		}
	}

	/// <summary>Edits an IP address, accepting only well-formed addresses.</summary>
	public class UIIPAddressEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IPAddress parsed;
			return EditorPrompt.Edit(context, value, false, false, delegate(string text) { return IPAddress.TryParse(text.Trim(), out parsed); });
		}
	}

	/// <summary>Edits an attribute value as text, converted to the value's type.</summary>
	public class UIAttributeValueEditor : UITypeEditor
	{
		public UIAttributeValueEditor(IDocument document)
		{
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return EditorPrompt.Edit(context, value, false, false, null);
		}
	}

	#endregion
}
