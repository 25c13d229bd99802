namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Basic object class for displaying and linking VmeIOs and VmeIIOs.
	/// </summary>

	public class VmeIOPointer
	{
		////////////////////////
		#region Attributes

		private string m_Name;
		/// <summary>
		/// Typed as object so any linked record kind can be held; callers must cast it back to the
		/// expected type.
		/// </summary>
		private object m_Link;

		#endregion
		////////////////////////
		#region Construction

		/// <summary>
		/// Creates a VmeIOPointer, for IO data type linking.
		/// </summary>
		public VmeIOPointer(string name, object link)
		{
			// Neither argument is checked, so Name and Link may be null.
			m_Name = name;
			m_Link = link;
		}

		#endregion
		////////////////////////
		#region Public Methods

		/// <summary>
		/// The name of this IO record in LS2100.
		/// </summary>
		public string Name { get { return m_Name; } }

		/// <summary>
		/// The object linked to this.
		/// </summary>
		public object Link { get { return m_Link; } }

		#endregion
		////////////////////////
	}
}
