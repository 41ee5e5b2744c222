/*
 * Keeps two private arrays as instance state of FormsCustomization.
 */
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Masters.BL
{
	public partial class FormsCustomization
	{
		/// <summary>
		/// Stays null until code assigns it, like any reference-type field.
		/// </summary>
		private FormDetail[] arrAllFormDetails;

		private IdNamePair[] arrFormIDs;
	}
}
