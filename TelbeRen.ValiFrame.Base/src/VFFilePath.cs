/*
 * Stores a file-name string value together with a default directory, a file filter and a
 * multi-select flag, and each constructor attaches a VFFilePathEditor built around the new
 * instance.
 */
namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// VFValue class to use filenames. A UITypeEditor can be used directly in the constructor.
	/// </summary>
	public class VFFilePath : VFString
	{
		private string m_DefaultDirectory;
		private string m_Filter;
		private bool m_AllowMultiSelect;

        public VFFilePath(string name, string value, string defaultDirectory, string filter, string description)
			: base(name, value, description)
		{
			m_DefaultDirectory = defaultDirectory;
			m_Filter = filter;
			m_AllowMultiSelect = false;
			this.CustomUITypeEditor = new VFFilePathEditor(this);
		}

	    /// <summary>
	    /// Only this overload lets the multi-select flag start true; the other one starts it false,
	    /// though the setter can change it later.
	    /// </summary>
	    public VFFilePath(string name, string value, string defaultDirectory, string filter, bool allowMultiSelect, string description)
			: base(name, value, description)
		{
			m_DefaultDirectory = defaultDirectory;
			m_Filter = filter;
			m_AllowMultiSelect = allowMultiSelect;
			this.CustomUITypeEditor = new VFFilePathEditor(this);
		}

		public string DefaultDirectory
		{
			get { return m_DefaultDirectory; }
		}

		public string Filter
		{
			get { return m_Filter; }
		}

		public bool AllowMultiSelect
		{
			get { return m_AllowMultiSelect; }
			set { m_AllowMultiSelect = value; }
		}
	}
}
