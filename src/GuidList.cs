using System;

namespace Esri.prosdk_utilities
{
	/// <summary>
	/// Module Guids visible to other modules of the Package in case they would like to access the command set.
	/// Also used to main package and command id's
	/// </summary>
	internal static class GuidList
	{
		public const string guidprosdk_utilitiesPkgString = "92e23254-5054-4ab8-976d-e3fa37ada3d6";

		/// <summary>
		/// Command sets for individual commands are tied to command ids
		/// </summary>
		public const string guidprosdk_utilitiesCmdSetString = "060d6286-fba6-4a03-9d1a-a3e0c7a594e2"; 
		/// <summary>
		/// Commands are registered against this parsed value. The string form is kept as a
		/// compile-time constant.
		/// </summary>
		public static readonly Guid guidprosdk_utilitiesCmdSet = new Guid(guidprosdk_utilitiesCmdSetString);
	};
}
