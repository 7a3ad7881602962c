using System.Collections.Generic;

namespace PlistCS
{
	/// <summary>
	/// Specifies the type of a Property List file
	/// </summary>
	public enum plistType {
		/// <summary>
		/// Auto is zero, so an unset plistType value selects it.
		/// </summary>
		Auto,
		Binary,
		Xml,
	}
}
