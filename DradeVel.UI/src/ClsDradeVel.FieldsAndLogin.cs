/*
 * Holds shared state and startup checks for the DradeVel UI class: static session flags,
 * business-layer helper objects, lookup lists of sub-types and transport modes, and methods that
 * check the patch version and E-Invoice credits. GSTLogin reads the company id from the
 * application properties, sets the shared year id, then picks an update path from IsitServer's
 * result. On the 0 path it downloads a build when the assembly version differs from GSTVersion.
 * Otherwise, as on the 1 path, it calls CheckInternetConnection and GetCloudPatchVersionInfo and
 * shows a message when the cloud version is newer. GeteInvoiceInfo checks the taxpayer first, then
 * reads dashboard credits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Web.Script.Serialization;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using Focus.GSTN.API;
using Focus.GSTN.API.Clients;
using Focus.GSTN.API.Models.EWayBill;

namespace DradeVel.UI
{
	public partial class ClsDradeVel
	{
		/// <summary>
		/// Static properties, so these flags are shared by every ClsDradeVel instance across the
		/// application domain rather than held per object.
		/// </summary>
		public class Session
		{
			public static bool EWB { get; set; }

			public static bool EWBIRNboth { get; set; }

			public static string BusinessType { get; set; }

			public static bool EwbByIRN { get; set; }
		}

		/// <summary>
		/// Target of the JSON read in GetCloudPatchVersionInfo; JavaScriptSerializer fills these
		/// public fields by matching their names to JSON keys, leaving any absent key null.
		/// </summary>
		public class PatchVersions
		{
			public string Focus7Below;

			public string Focus8;
		}

		private GSTDBCreation objDB = new GSTDBCreation();

		private BLPreferences objBLPref = new BLPreferences();

		private BLGSTR2 objBLGSTR2 = new BLGSTR2();

		private BL_General objBLGen = new BL_General();

		private BL_Registry objBLReg = new BL_Registry();

		private BL_DateTime objBLDate = new BL_DateTime();

		private BussinessEntities objBE = new BussinessEntities();

		private string sError = string.Empty;

		/// <summary>
		/// Copied once when the object is built, so a later change to GetiYearID.iYearID, such as
		/// the one GSTLogin makes, does not reach this field.
		/// </summary>
		private int iYearid = GetiYearID.iYearID;

		private bool bprint = false;

		private PrintEWB PrintObj = new PrintEWB();

		/// <summary>
		/// The en-GB culture formats dates with the day before the month.
		/// </summary>
		private CultureInfo cultureinfo = new CultureInfo("en-GB");

		/// <summary>
		/// Sub-type choices, IDs 1 to 12, each paired with its display name.
		/// </summary>
		private List<IDName> lstSubType = new List<IDName>
		{
			new IDName
			{
				ID = 1,
				Name = "Supply"
			},
			new IDName
			{
				ID = 2,
				Name = "Import"
			},
			new IDName
			{
				ID = 3,
				Name = "Export"
			},
			new IDName
			{
				ID = 4,
				Name = "Job Work"
			},
			new IDName
			{
				ID = 5,
				Name = "For Own Use"
			},
			new IDName
			{
				ID = 6,
				Name = "Job work Returns"
			},
			new IDName
			{
				ID = 7,
				Name = "Sales Return"
			},
			new IDName
			{
				ID = 8,
				Name = "Others"
			},
			new IDName
			{
				ID = 9,
				Name = "SKD/CKD/Lots"
			},
			new IDName
			{
				ID = 10,
				Name = "Line Sales"
			},
			new IDName
			{
				ID = 11,
				Name = "Recipient  Not Known"
			},
			new IDName
			{
				ID = 12,
				Name = "Exhibition or Fairs"
			}
		};

		/// <summary>
		/// Transport mode choices, IDs 1 to 5.
		/// </summary>
		private List<IDName> lstTransMode = new List<IDName>
		{
			new IDName
			{
				ID = 1,
				Name = "Road"
			},
			new IDName
			{
				ID = 2,
				Name = "\tRail"
			},
			new IDName
			{
				ID = 3,
				Name = "\tAir"
			},
			new IDName
			{
				ID = 4,
				Name = "\tShip"
			},
			new IDName
			{
				ID = 5,
				Name = "\tinTransit"
			}
		};

		public static bool EwbPopupData = true;

		private static int PrevId = 0;

		/// <summary>
		/// Downloads the JSON at the patch-version URL, deserializes it into PatchVersions and
		/// returns its Focus8 value. It returns "0" when the JSON deserializes to null or when any
		/// step throws; the exception is logged.
		/// </summary>
		public string GetCloudPatchVersionInfo()
		{
			string compatibilityStatus = "0";
			try
			{
				string url = GSTNConstants.GST_PatchVersionFocus7_Focus9;
				using (WebClient wc = new WebClient())
				{
					Stream streamData = wc.OpenRead(url);
					StreamReader reader = new StreamReader(streamData);
					string json = reader.ReadToEnd();
					ClsDradeVel.PatchVersions m = new JavaScriptSerializer().Deserialize<ClsDradeVel.PatchVersions>(json);
					if (m != null)
					{
						string Focus7Version = m.Focus8;
						compatibilityStatus = Focus7Version;
					}
					return compatibilityStatus;
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " [ClsDradeVel] GetCloudPatchVersionInfo : " + ex.Message);
			}
			return compatibilityStatus;
		}

		/// <summary>
		/// Reports only whether some network interface is up, as
		/// NetworkInterface.GetIsNetworkAvailable does; no server is contacted, so true does not
		/// prove the cloud URL is reachable. A false result or an exception is logged and gives
		/// false.
		/// </summary>
		public bool CheckInternetConnection()
		{
			bool result;
			try
			{
				var internetstatus = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
				if (internetstatus)
				{
					result = true;
				}
				else
				{
					FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " [ClsDradeVel] CheckInternetConnection : Internet not available.");
					result = false;
				}
			}
			catch (Exception ex)
			{
				FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " [ClsDradeVel] CheckInternetConnection : : " + ex.Message);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns true once the checks finish, whether or not a message was shown; only an
		/// exception, shown in a message box and logged, gives false. An IsitServer result other
		/// than 1 or 0 skips every check.
		/// </summary>
		public bool GSTLogin()
		{
			bool result;
			try
			{
				int CompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
				// The signed-in company's year: the suffix of the GST module's year tables.
				GetiYearID.iYearID = FConvert.GetYearId(CompId);
				int iFocus7or9 = IsitServer();

				if (iFocus7or9 == 1)
				{
					string patchversion = GetVersionFromDll();
					// An empty installed version skips the internet and cloud lookups entirely.
					if (!string.IsNullOrEmpty(patchversion))
					{
						if (CheckInternetConnection())
						{
							// Versions are compared part by part as integers, with missing parts
							// taken as 0, so "1.2.10" is older than "1.3.1". A part that is not a
							// number makes Convert.ToInt32 throw and ends in the catch below.
							string cloudpatchinfo = GetCloudPatchVersionInfo();
							// When the cloud lookup fails, cloudpatchinfo is "0", so the
							// comparison below never raises the update message.
							// A zero installed version means it could not be read in a usable
							// form, so no comparison is made.
							if (BL_General.CompareVersions(patchversion, "0") > 0)
							{
								if (BL_General.CompareVersions(patchversion, cloudpatchinfo) < 0)
								{
									string str = "An update to the DradeVel patch is released(" + cloudpatchinfo + " ). To update to the latest patch, click on ‘Check for Update’ button in ‘About GST’ menu to install the latest patch.";
									MessageBox.Show(str, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Asterisk);
								}
							}
						}
					}
				}
				else if (iFocus7or9 == 0)
				{
					var q7currentpatchVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
					var newFocus7code = q7currentpatchVersion.Replace(".", "");
					string patchversion = GSTVersion();
					string newCode = patchversion.Replace(".", "");
					// A mismatch hands both versions to FWindow.FileDownload and skips the cloud
					// check; only a match goes on to the same cloud check the other branch makes.
					if (!newCode.Equals(newFocus7code))
					{
						new FWindow().FileDownload(patchversion, q7currentpatchVersion);
					}
					else
					{
						string patchversion1 = GetVersionFromDll();
						if (!string.IsNullOrEmpty(patchversion1))
						{
							if (CheckInternetConnection())
							{
								string cloudpatchinfo = GetCloudPatchVersionInfo();
								if (BL_General.CompareVersions(patchversion1, "0") > 0)
								{
									if (BL_General.CompareVersions(patchversion1, cloudpatchinfo) < 0)
									{
										string str = "An update to the DradeVel patch is released(" + cloudpatchinfo + " ). To update to the latest patch, click on ‘Check for Update’ button in ‘About GST’ menu to install the latest patch.";
										MessageBox.Show(str, "DradeVel", MessageBoxButton.OK, MessageBoxImage.Asterisk);
									}
								}
							}
						}
					}
				}
				result = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Hand);
				FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] LoginTest : " + ex.Message);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Looks up the company's GSTIN and checks it through Check_Taxpayer, then fetches the
		/// E-Invoice dashboard. It warns when the balance is at or below a tenth of the credits and
		/// returns the warning text. It returns an empty string when no warning is shown, including
		/// when the response has no data.
		/// </summary>
		private string GeteInvoiceInfo()
		{
			int CompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
			string messages = "";
			EWayBill GeteWB = new EWayBill();
			string Url = GSTNConstants.EInvoiceActiveRechargeDetailsURL;
			string CDID = this.objBLGen.GETFocus_CDID(false);
			long iCDID = 0L;
			// A CDID that does not parse leaves iCDID at 0, and that 0 is still sent in both
			// requests.
			long.TryParse(CDID, out iCDID);
			string sGSTIN = string.Empty;

			int iYrID = FConvert.GetYearId(CompId);
			sGSTIN = FConvert.CompanyCodeFromId(CompId - iYrID);

			EWayBill objWB = new EWayBill();
			CheckTaxpayer objCheck = new CheckTaxpayer();
			objCheck.iCDIDNo = iCDID;
			objCheck.sGSTINNo = sGSTIN;
			string sCheckUrl = GSTNConstants.Check_TaxpayerURL;
			objCheck.iCheckEnable = 5;
			FResult objResult = objWB.Check_Taxpayer(sCheckUrl, objCheck);
			// A status of -1 or 0 clears the GSTIN, so the dashboard is then requested with an
			// empty GSTIN.
			if (objResult.iStatus == -1 || objResult.iStatus == 0)
			{
				sGSTIN = string.Empty;
			}

			FocusDashBoardData obj = GeteWB.GETEInvoiceDashboard(Url, iCDID, sGSTIN);
			if (obj.data != null)
			{
				int iCredites = obj.data.EinvoiceCredits;
				int iEInvGenerated = obj.data.EinvoicesGenerated;
				int iRemCredit = obj.data.EinvoiceBalance;
				if (iCredites > 0)
				{
					// Integer arithmetic: 250 credits give a threshold of 25, so a balance of 25
					// or less warns; below 10 credits the threshold is 0, so only a balance of 0
					// or less warns.
					int iRemCreditPercentage = iCredites * 10 / 100;
					if (iRemCredit <= iRemCreditPercentage)
					{
						messages = "You have " + iRemCredit.ToString() + " credits remaining for E-Invoice/E-WayBill. Please recharge for unhindered continuity of E-Invoice/E-WayBill generation.";
						FMessageBox.Show(messages, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
				}
			}
			return messages;
		}
	}
}
