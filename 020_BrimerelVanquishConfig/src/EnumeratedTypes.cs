namespace Brimerel.Vanquish.Config
{
	using System;

	/// <summary>
	/// Type of pump control
	/// </summary>
	public enum CfgPumpType
	{
		HPG = 0,
		LPG = 1,		
		DGP = 2,
		Isocratic = 3
	}

	/// <summary>
	/// Dual pump is attached to one control box. Which of the double flow path
	/// is attached to the left one which to the right one?
	/// </summary>
	public enum IsAttachedTo
	{
		Left = 0,
		Right = 1,
		All = 2
	}

	/// <summary>
	/// Class for virtual file
	/// </summary>
	public class VirtualFile
	{
		/// <summary>
		/// Private variables
		/// </summary>
		private string m_Name;

		/// <summary>
		/// Constuctor 
		/// </summary>
		/// <param name="name"></param>
		public VirtualFile(string name)
		{
			this.m_Name = name;
		}

		/// <summary>
		/// Name of Virtual file
		/// </summary>
		public string Name
		{
			get { return this.m_Name; }
			// Renaming changes the hash, so don't rename an instance while it keys a hashed
			// collection.
			set { this.m_Name = value; }
		}

		/// <summary>
		/// Compare two object
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			VirtualFile pObj = obj as VirtualFile;
			if (pObj == null)
			{
				return false;
			}
			else
			{
				// Case-insensitive in the current culture; two null names compare equal.
				if (String.Compare(pObj.Name, this.Name, true) == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// simple get hash code
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Same current-culture, case-insensitive rule as Equals, so names differing only in
			// case hash alike; a null name hashes to 0.
			return this.Name == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Name);
		}
	}
}
