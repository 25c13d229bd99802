// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;

namespace QuataTro.Util
{
	/// <summary>
	/// A table of symbols: one row per visible item (IsVisibleCallback), one column per public
	/// property of the item type (and of the items' own class). Editing a cell sets the property
	/// and raises ValueChanged; the selected row is shown in the PropertyGrid when one is set.
	/// </summary>
	public class VariableDataGrid : UserControl, IVariableDataGrid
	{
		#region Delegates and fields

		public delegate bool IsVisibleObjectHandler(object obj);
		public delegate object CreateNewObjectHandler(object obj);
		public delegate object AddObjectHandler(object obj);
		public delegate void RemoveObjectHandler(object obj);

		public event PropertyEditorValueChangedHandler ValueChanged;

		private DataGridView m_Grid;
		private Type m_ItemType;
		private IDocument m_Document;
		private ResourceManager m_Resources;
		private List<PropertyInfo> m_Columns = new List<PropertyInfo>();
		private List<string> m_Removed = new List<string>();
		private ISymbolList m_Items;
		private IsVisibleObjectHandler m_IsVisible;
		private PropertyGridEx m_PropertyGrid;
		private PropertyEditorCreateHandler m_EditorCallback;
		private RemoveObjectHandler m_RemoveCallback;
		private string m_SortColumn;
		private bool m_SortAscending = true;
		private bool m_Filling;

		#endregion

		public VariableDataGrid(Type itemType, IDocument document, ResourceManager resources, string name)
		{
			m_ItemType = itemType;
			m_Document = document;
			m_Resources = resources;
			Name = name;

			m_Grid = new DataGridView();
			m_Grid.Dock = DockStyle.Fill;
			m_Grid.AllowUserToAddRows = false;
			m_Grid.AllowUserToDeleteRows = false;
			m_Grid.MultiSelect = false;
			m_Grid.RowHeadersVisible = false;
			m_Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			m_Grid.SelectionChanged += new EventHandler(OnSelectionChanged);
			m_Grid.CellValidating += new DataGridViewCellValidatingEventHandler(OnCellValidating);
			m_Grid.UserDeletingRow += new DataGridViewRowCancelEventHandler(OnUserDeletingRow);
			Controls.Add(m_Grid);

			foreach (PropertyInfo info in PropGridDataObjectProxy.PublicProperties(itemType))
				AddColumn(info);
		}

		#region Settings

		public IsVisibleObjectHandler IsVisibleCallback
		{
			set { m_IsVisible = value; if (m_Items != null) FillRows(); }
		}

		public PropertyGridEx PropertyGrid
		{
			set
			{
				if (m_PropertyGrid != null)
					m_PropertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(OnPropertyGridValueChanged);
				m_PropertyGrid = value;
				if (m_PropertyGrid != null)
					m_PropertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyGridValueChanged);
			}
		}

		public PropertyEditorCreateHandler PropertyGridEditorCreateCallback
		{
			set { m_EditorCallback = value; }
		}

		public bool PropertyGridAllowMultiRowEdit
		{
			set { m_Grid.MultiSelect = value; }
		}

		/// <summary>Kept for the caller; this grid shows configuration values only.</summary>
		public bool ShowLiveDataWhenDeviceConnected
		{
			set { }
		}

		/// <summary>Kept for the caller; rows are not added from this grid.</summary>
		public bool AllowAddNewRow
		{
			set { }
		}

		/// <summary>Kept for the caller; rows are not added from this grid.</summary>
		public CreateNewObjectHandler CreateNewObjectCallback
		{
			set { }
		}

		/// <summary>Kept for the caller; rows are not added from this grid.</summary>
		public AddObjectHandler AddObjectCallback
		{
			set { }
		}

		/// <summary>When set, the Delete key removes the selected row's object through it.</summary>
		public RemoveObjectHandler RemoveObjectCallback
		{
			set { m_RemoveCallback = value; m_Grid.AllowUserToDeleteRows = value != null; }
		}

		public ISymbolList Items
		{
			set { m_Items = value; FillRows(); }
		}

		public void RemoveColumn(string column)
		{
			m_Removed.Add(column);
			if (m_Grid.Columns.Contains(column))
				m_Grid.Columns[column].Visible = false;
		}

		/// <summary>Sorts by column (ascending when ascending is true), now and after each refill.</summary>
		public void SetDefaultColumnSort(string column, bool ascending, bool caseSensitive)
		{
			m_SortColumn = column;
			m_SortAscending = ascending;
			ApplySort();
		}

		#endregion

		#region Rows

		private void AddColumn(PropertyInfo info)
		{
			if (m_Grid.Columns.Contains(info.Name))
				return;
			m_Columns.Add(info);
			DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
			column.Name = info.Name;
			column.HeaderText = PropGridDataObjectProxy.PropertyText(m_Resources, m_ItemType, info, "DisplayName") ?? info.Name;
			column.Visible = !m_Removed.Contains(info.Name);
			m_Grid.Columns.Add(column);
		}

		private void FillRows()
		{
			m_Filling = true;
			m_Grid.Rows.Clear();
			IEnumerable items = m_Items as IEnumerable;
			if (items != null)
			{
				foreach (object item in items)
				{
					if (item == null || (m_IsVisible != null && !m_IsVisible(item)))
						continue;
					foreach (PropertyInfo info in PropGridDataObjectProxy.PublicProperties(item.GetType()))
						AddColumn(info);
					DataGridViewRow row = m_Grid.Rows[m_Grid.Rows.Add()];
					row.Tag = item;
					FillRow(row);
				}
			}
			ApplySort();
			m_Filling = false;
		}

		private void FillRow(DataGridViewRow row)
		{
			for (int i = 0; i < m_Columns.Count; i++)
			{
				PropertyInfo info = m_Columns[i];
				DataGridViewCell cell = row.Cells[info.Name];
				if (!info.DeclaringType.IsInstanceOfType(row.Tag))
				{
					cell.ReadOnly = true;
					continue;
				}
				cell.Value = ValueText(row.Tag, info);
				cell.ReadOnly = PropGridDataObjectProxy.FindSetter(row.Tag, info) == null;
			}
		}

		private static string ValueText(object obj, PropertyInfo info)
		{
			object value;
			try
			{
				value = info.GetValue(obj, null);
			}
			catch (Exception)
			{
				return "";
			}
			if (value == null)
				return "";
			return PropGridDataObjectProxy.ConverterFor(info.PropertyType).ConvertToString(value) ?? value.ToString();
		}

		private void ApplySort()
		{
			if (m_SortColumn != null && m_Grid.Columns.Contains(m_SortColumn) && m_Grid.Rows.Count > 0)
				m_Grid.Sort(m_Grid.Columns[m_SortColumn], m_SortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending);
		}

		public bool NavigateToObject(object obj)
		{
			foreach (DataGridViewRow row in m_Grid.Rows)
			{
				if (row.Tag == obj)
				{
					m_Grid.ClearSelection();
					row.Selected = true;
					foreach (DataGridViewCell cell in row.Cells)
					{
						if (cell.Visible)
						{
							m_Grid.CurrentCell = cell;
							break;
						}
					}
					UpdatePropertyGrid();
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Editing

		private void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.RowIndex < 0 || !m_Grid.IsCurrentCellInEditMode)
				return;
			DataGridViewRow row = m_Grid.Rows[e.RowIndex];
			PropertyInfo info = m_Columns.Find(delegate(PropertyInfo p) { return p.Name == m_Grid.Columns[e.ColumnIndex].Name; });
			string text = e.FormattedValue as string ?? "";
			if (info == null || row.Tag == null || text == ValueText(row.Tag, info))
				return;
			PropertyInfo setter = PropGridDataObjectProxy.FindSetter(row.Tag, info);
			if (setter == null)
				return;
			try
			{
				object oldValue = info.GetValue(row.Tag, null);
				object newValue = ParseValue(info.PropertyType, oldValue, text);
				PropGridDataObjectProxy.SetProperty(setter, row.Tag, newValue);
				if (m_Document != null && m_Document.CTS != null)
					m_Document.CTS.RecordPropertyChange(row.Tag, info.Name, oldValue, newValue);
				if (ValueChanged != null)
					ValueChanged(this, row.Tag, info.Name, newValue);
				UpdatePropertyGrid();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}

		/// <summary>Converts text to type; object-typed properties take the type of their current value.</summary>
		private static object ParseValue(Type type, object current, string text)
		{
			if (type == typeof(string))
				return text;
			if (type == typeof(object))
				return current == null || current is string ? text : TypeDescriptor.GetConverter(current.GetType()).ConvertFromString(text);
			return PropGridDataObjectProxy.ConverterFor(type).ConvertFromString(text);
		}

		private void OnUserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			if (m_RemoveCallback == null || e.Row.Tag == null)
			{
				e.Cancel = true;
				return;
			}
			m_RemoveCallback(e.Row.Tag);
			if (m_Document != null && m_Document.CTS != null)
				m_Document.CTS.SetModifiedNoUndo();
		}

		#endregion

		#region Property grid

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (!m_Filling)
				UpdatePropertyGrid();
		}

		/// <summary>Shows the selected row's object in the property grid (nothing when no row is selected).</summary>
		public void UpdatePropertyGrid()
		{
			if (m_PropertyGrid == null)
				return;
			DataGridViewRow row = m_Grid.CurrentRow;
			if (row == null || row.Tag == null)
			{
				m_PropertyGrid.SelectedObject = null;
				return;
			}
			PropGridDataObjectProxy proxy = new PropGridDataObjectProxy(row.Tag, m_Resources, m_Document, row.Tag.GetType());
			proxy.EditorHandler = m_EditorCallback;
			m_PropertyGrid.SelectedObject = proxy;
		}

		private void OnPropertyGridValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			DataGridViewRow row = m_Grid.CurrentRow;
			if (row == null || row.Tag == null || IsDisposed || e.ChangedItem == null || e.ChangedItem.PropertyDescriptor == null)
				return;
			FillRow(row);
			if (ValueChanged != null)
				ValueChanged(this, row.Tag, e.ChangedItem.PropertyDescriptor.Name, e.ChangedItem.Value);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				PropertyGrid = null;
			base.Dispose(disposing);
		}

		#endregion
	}

	/// <summary>
	/// An undo record of property changes made in a VariableDataGrid: the target object and one
	/// item per changed property.
	/// </summary>
	public class UndoRecord_VarDgPropertyChange
	{
		public class UndoRecord_VarDgPropertyChangeItem
		{
			private string m_Property;
			private object m_OldValue;
			private object m_NewValue;

			public UndoRecord_VarDgPropertyChangeItem(string property, object oldValue, object newValue)
			{
				m_Property = property;
				m_OldValue = oldValue;
				m_NewValue = newValue;
			}

			public string Property
			{
				get { return m_Property; }
			}

			public object OldValue
			{
				get { return m_OldValue; }
			}

			public object NewValue
			{
				get { return m_NewValue; }
			}
		}

		private object m_Target;
		private ArrayList m_ChangeItems = new ArrayList();

		public UndoRecord_VarDgPropertyChange(object target, string property, object oldValue, object newValue)
		{
			m_Target = target;
			m_ChangeItems.Add(new UndoRecord_VarDgPropertyChangeItem(property, oldValue, newValue));
		}

		public object Target
		{
			get { return m_Target; }
		}

		public ArrayList ChangeItems
		{
			get { return m_ChangeItems; }
		}
	}
}
