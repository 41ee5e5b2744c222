/*
 * Reads one Commerce preference value, the SubUnits field, for a company and starts the ProngHorn
 * socket for that company. GetDecimalsInQuantity takes the value from the socket when the socket
 * is in use with preferences enabled, and otherwise reads it from the company's
 * cCore_PreferenceVal table. InitializeSocket reads the ProngHorn enable preferences through
 * GetPreferenceValue, turns them into InitFlags and hands them to ProngHorn.InitializeSocket.
 */
#region

using System;
using System.Data;
using Focus.Common.DataStructs;
using Focus.Pronghorn.BL;
using Microsoft.Practices.EnterpriseLibrary.Data; 

#endregion

namespace Focus.Common.BL
{
	public partial class COptionbase : IOptionbase
	{
		#region Units

		/// <summary>
		/// On any failure this returns 0 with the exception message in sError, because iValue is
		/// assigned only after a read succeeds. sError is cleared first, so a message from an
		/// earlier call never survives a successful one.
		/// </summary>
		public int GetDecimalsInQuantity(Database objDb, int iCompanyId,ref string sError)
		{
			string sSql = string.Empty;
			int iValue = 0;
			bool bLocaldbCreated = false;
			try
			{
				sError = string.Empty;
				if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).PreferenceEnabled)
				{
					iValue = ProngHorn.GetPrefValueFromSocket(PreferenceCategory.Commerce, 0, iCompanyId);
					return iValue;
				}

				if (objDb == null)
				{
					objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);
					bLocaldbCreated = true;
				}
				sSql = string.Format("SELECT iValue FROM cCore_PreferenceVal{0} WHERE iCategory = {1} AND iFieldId = {2}", FConvert.GetSuffix(iCompanyId), (int)PreferenceCategory.Commerce, (int)CommercePreference.SubUnits);
				iValue = Convert.ToInt32(objDb.ExecuteScalar(CommandType.Text, sSql));
			}
			catch (Exception exp)
			{
				sError = exp.Message;
			}
			finally
			{
				if (bLocaldbCreated)
				{
					objDb = null;
				}
			}
			return iValue;
		}

		#endregion

		#region Socket Initialization/DeInitialization
		public bool InitializeSocket(int iCompId)
		{
			Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);
			// Socket startup is skipped and false returned unless EnableSocket is positive. Each
			// later preference equal to 0 sets its area's flag to 2, and the other areas keep the
			// InitFlags default.
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableSocket, objDb, iCompId) <= 0)
				return false;

			InitFlags objInitFlags = new InitFlags();
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableBatch, objDb, iCompId) == 0)
			{
				objInitFlags.Batches = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableLink, objDb, iCompId) == 0)
			{
				objInitFlags.Links = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableMaster, objDb, iCompId) == 0)
			{
				objInitFlags.Masters = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnablePreferences, objDb, iCompId) == 0)
			{
				objInitFlags.Preferences = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnablePriceBook, objDb, iCompId) == 0)
			{
				objInitFlags.Pricebooks = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableReservation, objDb, iCompId) == 0)
			{
				objInitFlags.Reservations = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableStock, objDb, iCompId) == 0)
			{
				objInitFlags.IBals = 2;
			}
			if (GetPreferenceValue((byte)PreferenceCategory.ProngHorn, (int)ProngHornPreferenceField.EnableVouchWizard, objDb, iCompId) == 0)
			{
				objInitFlags.VoucherWizard = 2;
			}

			bool bUpdatedToken = false;
			// The result is whatever ProngHorn reports through bUpdatedToken, not whether
			// initialization ran.
			ProngHorn.InitializeSocket(iCompId, objInitFlags, ref bUpdatedToken, true);
			return bUpdatedToken;
		}


		public bool DisableSocket(int iCompId)
		{

			return true;
		}

		public bool EnableSocket(int iCompId)
		{
			
			return true;
			
		}

		#endregion
	}
}
