/*
 * Runs one GSTR2B reconciliation pass for this screen inside a single handler. It checks the
 * period and entity choices on the form, then works out which GSTIN and state code apply. It turns
 * the period into a list of month-year keys and a date-filter query fragment. It can also gather
 * GSTR2B data from JSON, Excel or zip files the user picked. It then hands all of this to
 * BLGSTR2B.GetGSTR2BData, and the result is either bound to the report grids or written into a
 * copy of an Excel template that is then opened. Along the way it writes the iMultiTag,
 * sellarGSTIN and _G2BData fields and overwrites the turnover figures on objPref, so later
 * handlers see these values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DradeVel.DataStructs;
using DradeVel.BL;
using FControls;
using Microsoft.Win32;
using System.IO.Compression;
using Path = System.IO.Path;
using System.ComponentModel;
using Button = System.Windows.Controls.Button;
using TelsaRix.Schema.Models.GSTR2B;
using DataGridCell = System.Windows.Controls.DataGridCell;

namespace DradeVel.UI
{
    public partial class grdMainGSTR2B : System.Windows.Controls.Grid, System.Windows.Markup.IComponentConnector
    {
		/// <summary>
		/// BackgroundWorker DoWork handler whose whole body is sent to the dispatcher, so the
		/// worker thread just waits while the steps run in order on the UI thread. Every validation
		/// failure shows a message box and returns from the lambda. That ends the whole run,
		/// because nothing follows the Invoke call.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Invoke is synchronous, so control reads such as cmbMonth.Text and control writes
			// such as the progress bar all happen on the dispatcher thread with no extra
			// marshalling. DoWork does not return until the full reconciliation or export has
			// finished.
			this.Dispatcher.Invoke(new Action(() =>
			{
				// Locals filled as the steps run. iYear and sMonthName are set only on the Month
				// and Quarterly path and are later used in the export file name and the template
				// upload. On a Date Range run both stay empty, so the export name starts directly
				// with the underscore before the time stamp.
				string iYear = "";
				string sMonth = "";
				string sFromDate = "", sEndDate = "", sMonthName = "";
				string sExcelFilepath = ""; string sExceptions = "";
				string sTagQry = "";
				// Set only when the entity-tag picker is enabled. If it stays 0 in tag mode, the
				// tag branch below ends the run without a message.
				int tagId = 0;
				// Records the kind of the last file read: 0 when no file is read, 1 after a JSON
				// file, 2 after an Excel file. With mixed inputs, whichever file comes last in the
				// processing order decides the value passed to GetGSTR2BData.
				int iSource = 0;
				string iMultiTagID = "";
				// Becomes 1, 2 or 3 depending on which source radio button is checked, and stays 0
				// if none is checked. The value is used both to toggle the act* controls and as a
				// GetGSTR2BData argument.
				int iDataSource = 0;
				string msg = string.Empty;
				string sFilePath = string.Empty;

				// When the picker is enabled, a selection is required and SelectedID <= 0 counts
				// as no selection. This check runs before the wait cursor is set, so this return
				// leaves the cursor untouched.
				if (foptMultyEntiyTag.IsEnabled)
				{
					if (foptMultyEntiyTag.SelectedID <= 0)
					{
						FMessageBox.Show(lblMultyentity.Content?.ToString() + " selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
						foptMultyEntiyTag.Focus1();
						return;
					}
					tagId = foptMultyEntiyTag.SelectedID;
				}
				// The wait cursor stays for the rest of the run. Because the body is synchronous,
				// any return inside this block disposes the OverrideCursor straight away.
				using (new OverrideCursor(Cursors.Wait))
				{
					// Month and Quarterly both take the cmbMonth text with every space removed, so
					// "Apr - Jun YYYY" becomes "Apr-JunYYYY" and "November YYYY" becomes
					// "NovemberYYYY". Any other date option is treated as a date range and reads
					// both date pickers instead.
					if (cmbDateOption.Text == "Month")
					{
						if (cmbMonth.SelectedIndex == -1)
						{
							FMessageBox.Show("Month selection is mandatory.", "Focus8GST", MessageBoxButton.OK,
								MessageBoxImage.Error);
							cmbMonth.Focus();
							return;
						}
						sMonth = cmbMonth.Text.Trim().Replace(" ", "");
					}
					else if (cmbDateOption.Text == "Quarterly")
					{
						if (cmbMonth.SelectedIndex == -1)
						{
							FMessageBox.Show("Quarterly selection is mandatory.", "Focus8GST", MessageBoxButton.OK,
								MessageBoxImage.Error);
							cmbMonth.Focus();
							return;
						}
						sMonth = cmbMonth.Text.Trim().Replace(" ", "");
					}
					else
					{
						// The two pickers are turned into short date strings here and parsed back
						// into DateTime values in the Date Range branch further down.
						sFromDate = dtpStartDate.SelectedDate.ToShortDateString();
						sEndDate = dtpEndDate.SelectedDate.ToShortDateString();
					}

					#region Is JSON File?
					// Only the Offline choice needs a file, so an empty txtfilepath stops the run
					// here, before any lookups. The other two choices carry no file and leave the
					// file-loading section skipped.
					if (rdoOFD.IsChecked == true)
					{
						iDataSource = 1;
					}
					else if (rdoOffline.IsChecked == true)
					{
						iDataSource = 2;
						if (string.IsNullOrWhiteSpace(txtfilepath.Text))
						{
							FMessageBox.Show("Please select file", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}
					}
					else if (rdoOnline.IsChecked == true)
					{
						iDataSource = 3;
					}
					// gstn and iStateCode are resolved below from either the selected tag or the
					// preferences. gstn is then the value every loaded file must match.
					BLGSTR2B objBLG2B = new BLGSTR2B();
					string gstn = string.Empty;
					int iStateCode = -1;
					// Choosing Excel output (index 1) asks for confirmation first. Answering No
					// returns before any database lookup or progress change.
					if (cmbOutput.SelectedIndex == 1)
					{
						MessageBoxResult exportResult = FMessageBox.Show("Do you want to export report to the Excel?", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);
						if (exportResult == MessageBoxResult.No)
						{
							return;
						}
					}
					// This year id is what GetGSTR2BData receives. The date-range query fragment
					// further down takes its table suffix from GetiYearID.iYearID instead.
					int iYearId = global::Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
					// GetDamanDiuFlag runs only when sMonth has text. On a Date Range run the flag
					// stays 0, so the old-GSTIN paths below can still be taken whenever an old
					// state code is set.
					int iDamanDiuFlag = 0;
					if (!string.IsNullOrWhiteSpace(sMonth))
					{
						iDamanDiuFlag = objBLGen.GetDamanDiuFlag(sMonth.Replace(" ", ""));
					}
					// sTag keeps the first tag master name. It is reused in error messages and to
					// choose between the two GSTIN-mismatch texts.
					string sTag = string.Empty;
					// A positive objPref.iTag turns on multi-entity mode. In that mode the GSTIN,
					// state code, turnover figures and tag query all come from the tag chosen on
					// the form rather than from the company preferences.
					if (objPref.iTag > 0)
					{
						List<TagDetails> TagList = objBLPref.GetTagsData(iCompId, objPref.iTag, ref msg);
						if (TagList != null && TagList.Count() > 0)
						{
							sTag = TagList[0].MasterName;
							string metagGstn = string.Empty;
							bool mestaggroup = false;

							// The chosen id is stored in the iMultiTag field, which the Excel
							// export later passes to GetGSTINCompanyName. A non-positive id ends
							// the run with no message.
							iMultiTag = tagId;
							if (iMultiTag <= 0)
							{
								return;
							}

							decimal mefAggregateTurnOver = 0;
							decimal mefAggregateTurnOverAprJun = 0;
							// This call returns the tag GSTIN and fills the group flag and both
							// turnover figures through ref. The last-year turnover must be
							// positive; zero or a negative value stops the run.
							metagGstn = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompId, objPref.iTag, iMultiTag, ref mestaggroup, ref mefAggregateTurnOver, ref mefAggregateTurnOverAprJun, ref msg);
							if (mefAggregateTurnOver <= 0)
							{
								FMessageBox.Show("Aggregate Turnover Last Financial Year (ATO (Last FY)) is mandatory for selected tag (" + sTag + ").", "Focus8GST", MessageBoxButton.OK,
						MessageBoxImage.Error);
								return;
							}

							int metagstcode = 0;
							msg = string.Empty;
							// When iDamanDiuFlag is 1, the old-GSTIN lookup is skipped, meoldgstn
							// is empty and metagstcode stays 0, so the else path is taken. When
							// the flag is 0 and the old state code is 25, the old GSTIN must be
							// present and is used together with that code. In every other case the
							// current tag GSTIN is required and the state code comes from a
							// separate lookup.
							string meoldgstn = iDamanDiuFlag == 1 ? "" : objBLGen.GetMETagOLDGSTINState(iCompId, objPref.iTag, iMultiTag, ref metagstcode, ref msg);
							if (iDamanDiuFlag == 0 && metagstcode == 25)
							{
								if (string.IsNullOrWhiteSpace(meoldgstn))
								{
									FMessageBox.Show("Selected tag (" + sTag + ") in OLD GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
									return;
								}
								gstn = meoldgstn;
								iStateCode = metagstcode;
							}
							else
							{
								if (string.IsNullOrWhiteSpace(metagGstn))
								{
									FMessageBox.Show("Selected tag (" + sTag + ") in GSTIN can not be empty.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
									return;
								}
								iStateCode = objBLGen.GetMultiEnityTagStateIsGroup(iCompId, objPref.iTag, iMultiTag, ref mestaggroup, ref msg);
								gstn = metagGstn;
							}
							// The tag's turnover figures replace those on objPref. objPref is then
							// passed to GetGSTR2BData, so the later processing works with the
							// tag's values.
							objPref.fAggregateTurnOverLFY = mefAggregateTurnOver;
							objPref.fAggregateTurnOverAprJun = mefAggregateTurnOverAprJun;
							// The group lookup can return a list of ids as a string. When it
							// returns nothing, the single selected id is used as text instead.
							// Either way the result feeds GetTagQryIsGroup, which builds sTagQry
							// for GetGSTR2BData.
							iMultiTagID = objBLGen.GetMultiEnityTagIsGroup(iCompId, objPref.iTag, iMultiTag, ref msg);
							if (string.IsNullOrWhiteSpace(iMultiTagID))
							{
								iMultiTagID = iMultiTag.ToString();
							}

							sTagQry = objBLG1.GetTagQryIsGroup(objPref.iTag, iMultiTagID);

							// sellarGSTIN keeps the resolved GSTIN so the Excel export can write
							// it into the template.
							sellarGSTIN = gstn;
						}
						else
						{
							// Reached when the tag lookup returns null or an empty list for
							// objPref.iTag.
							FMessageBox.Show("Selected tag does not exists.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}
					}
					else
					{
						// Without tags, the preferences decide. TryParse leaves 0 for an empty or
						// non-numeric old state code, which sends the run to the current GSTIN.
						// Convert.ToInt32 on sStateCode throws if that text is not numeric, while
						// whitespace gives state code 0.
						int oldstcode = 0;
						int.TryParse(objPref.sOLDStateCode, out oldstcode);
						if (iDamanDiuFlag == 0 && oldstcode > 0)
						{
							gstn = objPref.sOLDGSTIN;
							iStateCode = oldstcode;
						}
						else
						{
							gstn = objPref.sGSTIN;
							iStateCode = string.IsNullOrWhiteSpace(objPref.sStateCode) ? 0 : Convert.ToInt32(objPref.sStateCode);
						}
						sellarGSTIN = gstn;
					}

					// selectedMonth collects month-year keys for GetGSTR2BData. iNew and igstr1a
					// are 0/1 flags, set either from the date cutoffs or by GetSEDatesQry. dteQ
					// receives the date-filter SQL fragment.
					List<string> selectedMonth = new List<string>();
					int iNew = 0; int igstr1a = 0;
					string dteQ = String.Empty;

					// Carries the company id to GetGSTR2BData. On a Date Range run it also carries
					// the from/to strings and the month-boundary DateTime values.
					GSTR2ForPeriod objG2Date = new GSTR2ForPeriod();
					objG2Date.iCompanyId = iCompId;
					// Each loaded JSON or Excel file must report exactly this return period.
					// Otherwise the run stops with the "does not belong to the selected" message.
					string strReturnPeriod = objBLGen.GetRetPeriod(sMonth);
					if (cmbDateOption.Text == "Date Range")
					{
						long fromDate = 0, endDate = 0;
						DateTime dtFromDate = new DateTime(), dtEndDate = new DateTime();
						BL_DateTime objBLDt = new BL_DateTime();
						// Parses the short date text by position: the last four characters are the
						// year, and the first three, lowercased, go to GetMonthNum. The day is
						// forced to 1. This only works when the short date text has that shape.
						if (!string.IsNullOrWhiteSpace(sFromDate))
						{
							sFromDate = sFromDate.Trim();
							int year1 = Convert.ToInt32(sFromDate.Substring(Math.Max(0, sFromDate.Length - 4)));

							string month1 = objBLGen.GetMonthNum((sFromDate.Substring(0, 3)).ToLower());
							dtFromDate = new DateTime(year1, Convert.ToInt32(month1), 1);
							objG2Date.FromPeriod = sFromDate;
							objG2Date.dtFromPeriod = dtFromDate;
						}
						// The end is moved to the last day of its month through DaysInMonth.
						// February in a leap year gives day 29 and June gives 30, so the whole end
						// month falls inside the filter.
						if (!string.IsNullOrWhiteSpace(sEndDate))
						{
							sEndDate = sEndDate.Trim();
							int year2 = Convert.ToInt32(sEndDate.Substring(Math.Max(0, sEndDate.Length - 4)));
							String month2 = objBLGen.GetMonthNum((sEndDate.Substring(0, 3)).ToLower());
							int days = DateTime.DaysInMonth(year2, Convert.ToInt32(month2));
							dtEndDate = new DateTime(year2, Convert.ToInt32(month2), days);
							objG2Date.ToPeriod = sEndDate;
							objG2Date.dtToPeriod = dtEndDate;
						}

						// Both bounds become integers through DateToInt, and the same integers go
						// into dteQ. If a picker string was empty, its DateTime is still the
						// default value when it is converted here.
						fromDate = objBLDt.DateToInt(dtFromDate);
						endDate = objBLDt.DateToInt(dtEndDate);

						// The comparison uses the integer forms, so a start and end in the same
						// month pass because the start is day 1 and the end is the last day.
						if (endDate < fromDate)
						{
							FMessageBox.Show("From Period should not exceeds To Period", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						}

						// Walks month by month from the start month, adding zero-padded MM plus
						// yyyy keys. From November of year Y to February of Y+1 it adds 11Y, 12Y,
						// 01(Y+1) and 02(Y+1). On the fourth pass the break fires because the end
						// year is not above cyear and the end month 2 is not above cmon.
						int cmon = dtFromDate.Month;
						int cyear = dtFromDate.Year;
						string currentPeriod = cmon.ToString().Length == 1 ? "0" + cmon.ToString() : cmon.ToString() + cyear.ToString();
						string smonth = string.Empty;
						while (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(cmon) + " " + dtEndDate.Year.ToString() != smonth)
						{
							smonth = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(cmon) + " " + cyear.ToString();
							string tmon = cmon.ToString().Length == 1 ? "0" + cmon.ToString() : cmon.ToString();
							selectedMonth.Add(tmon + cyear.ToString());
							if (dtEndDate.Year <= Convert.ToInt32(cyear) && dtEndDate.Month <= cmon)
							{
								break;
							}
							// When the month reaches 13 it wraps to January and the year is
							// increased, so ranges that cross a year end keep working.
							cmon++;
							if (cmon == 13)
							{
								cmon = 1;
								cyear = cyear + 1;

							}
						}

						// The two flags are set only when BL_General.bCrDrbodyFlds is on. Each one
						// turns on when the range starts on or after its fixed cutoff. A start
						// between the two cutoffs gives iNew 1 and igstr1a 0.
						if (BL_General.bCrDrbodyFlds)
						{
							if (dtFromDate >= new DateTime(2018, 2, 1))
							{
								iNew = 1;
							}
							if (dtFromDate >= new DateTime(2021, 4, 1))
							{
								igstr1a = 1;
							}
						}

						// SQL fragment that filters the header table for the year by the integer
						// dates, for example " tCore_Header_N.iDate between A and B".
						// GetGSTR2BData receives it as text.
						dteQ = " tCore_Header_" + GetiYearID.iYearID.ToString() + ".iDate between " + fromDate.ToString() + " and " + endDate.ToString();
					}
					else
					{
						// Month and Quarterly keys come from the stripped text: the last four
						// characters are the year and the first three letters go to GetMonthNum.
						// For "NovemberYYYY", sMonthName becomes "November" and iYear becomes
						// "YYYY".
						int year1 = Convert.ToInt32(sMonth.Substring(Math.Max(0, sMonth.Length - 4)));
						string month1 = objBLGen.GetMonthNum((sMonth.Substring(0, 3)).ToLower());
						string tmon = month1 + year1.ToString();
						selectedMonth.Add(tmon);
						string mn = sMonth.Replace(" ", "");
						iYear = year1.ToString();
						sMonthName = mn.Remove(mn.Length - 4).Trim();
						// GetSEDatesQry returns the date fragment for the month text and sets iNew
						// and igstr1a through ref. This is the Month/Quarterly counterpart of the
						// cutoff logic above.
						dteQ = objBLG1.GetSEDatesQry(sMonth.Replace(" ", ""), ref iNew, ref igstr1a);

						// For a quarter, cmbQuarterMonth gets an "All" entry with ID 0 followed by
						// the three months with IDs 1 to 3, and "All" is preselected.
						// selectedMonth is replaced by the three month keys, and sMonthName by the
						// full range name.
						if (cmbDateOption.Text == "Quarterly")
						{
							List<IDName> listMonth = new List<IDName>();
							listMonth.Add(new IDName
							{
								ID = 0,
								Name = "All"
							});

							// Only range text contains "-". For it, the year is cut off and the
							// rest lowercased, so "Apr-JunYYYY" gives "apr-jun". Text matching
							// none of the four ranges leaves the list with only "All" and
							// selectedMonth with its single key.
							if (mn.Contains("-"))
							{
								mn = mn.Remove(mn.Length - 4).Trim().ToLower();
								List<string> monthlist = new List<string>();

								if (mn == "jan-mar")
								{
									listMonth.Add(new IDName
									{
										ID = 1,
										Name = "January " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 2,
										Name = "February " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 3,
										Name = "March " + year1.ToString()
									});
									monthlist.Add("01" + year1.ToString());
									monthlist.Add("02" + year1.ToString());
									monthlist.Add("03" + year1.ToString());
									sMonthName = "January-March";
								}
								else if (mn == "apr-jun")
								{
									listMonth.Add(new IDName
									{
										ID = 1,
										Name = "April " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 2,
										Name = "May " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 3,
										Name = "June " + year1.ToString()
									});

									monthlist.Add("04" + year1.ToString());
									monthlist.Add("05" + year1.ToString());
									monthlist.Add("06" + year1.ToString());
									sMonthName = "April-June";
								}
								else if (mn == "jul-sep")
								{
									listMonth.Add(new IDName
									{
										ID = 1,
										Name = "July " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 2,
										Name = "August " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 3,
										Name = "September " + year1.ToString()
									});
									monthlist.Add("07" + year1.ToString());
									monthlist.Add("08" + year1.ToString());
									monthlist.Add("09" + year1.ToString());
									sMonthName = "July-September";
								}
								else if (mn == "oct-dec")
								{
									listMonth.Add(new IDName
									{
										ID = 1,
										Name = "October " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 2,
										Name = "November " + year1.ToString()
									});
									listMonth.Add(new IDName
									{
										ID = 3,
										Name = "December " + year1.ToString()
									});
									monthlist.Add("10" + year1.ToString());
									monthlist.Add("11" + year1.ToString());
									monthlist.Add("12" + year1.ToString());
									sMonthName = "October-December";
								}
								// The list always holds at least the "All" entry, so this binding
								// runs on every quarterly range text.
								if (listMonth.Count > 0)
								{
									cmbQuarterMonth.ItemsSource = listMonth;
									cmbQuarterMonth.DisplayMemberPath = "Name";
									cmbQuarterMonth.SelectedValuePath = "ID";
									cmbQuarterMonth.SelectedIndex = 0;
								}
								// Replaced only when one of the four ranges matched. Otherwise the
								// single key added above stays.
								if (monthlist.Count > 0)
								{
									selectedMonth = monthlist;
								}
							}

						}
					}
					System.Text.StringBuilder sb = objBLGen.CheckGSTFieldsValid(iCompId, ref msg, iNew);
					// The status bar is hidden and the controls are reset before loading. Any
					// return from here on skips the closing "Done." text and
					// StatusBarVisibilty(true).
					lblStausMsg.Content = "Please Wait...";
					SetProgressBarValue(5);
					StatusBarVisibilty(false);
					ResetControls();
					// Filter for GetGSTR2BData built from the customer picker, the voucher type (a
					// null SelectedValue gives 0 through Convert.ToInt32) and the free-text GSTIN
					// box.
					GSTR1Filter chktxpy = new GSTR1Filter();
					chktxpy.Customer = foptCustomer.SelectedID;
					chktxpy.VoucherType = Convert.ToInt32(cmbVoucherTypes.SelectedValue);
					chktxpy.GSTIN = txtGSTIN.Text;
					// Accumulates JSON content across files. The first JSON file read while
					// objGSTR2B.data is null replaces the whole object, and later files are merged
					// into it. dataFromExcel stays null unless an Excel file is read.
					GSTR2B_Data objGSTR2B = new GSTR2B_Data();
					GSTR2BExcelData dataFromExcel = null;
					SetProgressBarValue(10);
					// rdoOFD runs hide the seven act* controls and Offline runs show them. An
					// Online run leaves their visibility as it was.
					if (iDataSource == 1)
					{
						actmatch.Visibility = System.Windows.Visibility.Collapsed;
						actPartialmatch.Visibility = System.Windows.Visibility.Collapsed;
						actProbablematch.Visibility = System.Windows.Visibility.Collapsed;
						actmismatch.Visibility = System.Windows.Visibility.Collapsed;
						actNotavblaccts.Visibility = System.Windows.Visibility.Collapsed;
						actavblaccts.Visibility = System.Windows.Visibility.Collapsed;
						actOthers.Visibility = System.Windows.Visibility.Collapsed;
					}
					else if (iDataSource == 2)
					{
						actmatch.Visibility = System.Windows.Visibility.Visible;
						actPartialmatch.Visibility = System.Windows.Visibility.Visible;
						actProbablematch.Visibility = System.Windows.Visibility.Visible;
						actmismatch.Visibility = System.Windows.Visibility.Visible;
						actNotavblaccts.Visibility = System.Windows.Visibility.Visible;
						actavblaccts.Visibility = System.Windows.Visibility.Visible;
						actOthers.Visibility = System.Windows.Visibility.Visible;
						// txtfilepath can hold several comma-separated paths, which are handled in
						// two passes. The first pass only checks extensions and counts Excel
						// files. The second pass reads and merges the data. Zip archives are
						// extracted in both passes.
						if (!string.IsNullOrWhiteSpace(txtfilepath.Text))
						{
							if (string.IsNullOrWhiteSpace(txtfilepath.Text))
							{
								return;
							}
							string sFilePaths = txtfilepath.Text;
							string[] sArrayFilePath = sFilePaths.Split(',');
							int excelcount = 0;
							foreach (string s in sArrayFilePath)
							{
								string extension = System.IO.Path.GetExtension(s);
								// The extension comparisons are case-sensitive, so a name ending
								// in ".JSON" or ".XLSX" matches none of the read branches below.
								if (extension != ".zip" && extension != ".json" && extension != ".xls" && extension != ".xlsx")
								{
									FMessageBox.Show("Reconciliation accepts Zip, Json and Excel files only.", "DradeVel",
									  MessageBoxButton.OK, MessageBoxImage.Error);
								}
								// The count is shared between the listed paths and the contents of
								// any zip. A second Excel file among the listed paths ends the run
								// here.
								if (extension == ".xls" || extension == ".xlsx")
								{
									excelcount = excelcount + 1;
									if (excelcount > 1)
									{
										FMessageBox.Show("Select only one excel file.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}
								}
								if (extension == ".zip")
								{
									// Archives are extracted to a "GSTExtractJson" folder on the
									// drive root of the application base directory, since the
									// path's first three characters are kept. The folder is
									// deleted recursively and recreated first, so it only ever
									// holds the current archive's files.
									string tempFileLocation = AppDomain.CurrentDomain.BaseDirectory.ToString();
									string unZipLocation = tempFileLocation + "GSTExtractJson";
									unZipLocation = tempFileLocation.Substring(0, 3) + "GSTExtractJson";

									if (Directory.Exists(unZipLocation))
									{
										Directory.Delete(unZipLocation, true);
									}
									if (!Directory.Exists(unZipLocation))
									{
										Directory.CreateDirectory(unZipLocation);
									}
									sFilePath = s;
									ZipFile.ExtractToDirectory(sFilePath, unZipLocation);
									sFilePath = unZipLocation;

									if (!Directory.Exists(sFilePath))
									{
										FMessageBox.Show("Selected directory not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}
									// Only files at the top level of the extracted folder are
									// listed, because GetFiles is called without a recursive
									// option. Archives with no top-level files stop the run at the
									// else below.
									DirectoryInfo directoryInfo = new DirectoryInfo(sFilePath);
									FileInfo[] ArrayFiles = directoryInfo.GetFiles();
									if (ArrayFiles != null && ArrayFiles.Count() > 0)
									{
										foreach (var item in ArrayFiles)
										{
											string extension1 = string.Empty;
											sFilePath = item.FullName;
											if (!File.Exists(sFilePath))
											{
												FMessageBox.Show("Selected file not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
												return;
											}
											if (!string.IsNullOrWhiteSpace(sFilePath))
											{
												extension1 = Path.GetExtension(sFilePath);
											}
											// Excel files inside a zip add to the same counter as
											// the listed paths and trigger the same message.
											if (extension1 == ".xls" || extension1 == ".xlsx")
											{
												excelcount = excelcount + 1;
												if (excelcount > 1)
												{
													FMessageBox.Show("Select only one excel file.", "DradeVel", MessageBoxButton.OK, MessageBoxImage.Error);
												}
											}
										}
									}
									else
									{
										FMessageBox.Show("No file found in imported zip file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}
								}
							}
							// Second pass. Every listed path must exist as a file. A zip is
							// extracted again into the same folder, replacing the first pass's
							// copy, and then each top-level file in it is handled by its
							// extension. Files that are neither Excel nor JSON are ignored.
							foreach (string s in sArrayFilePath)
							{
								string extension = System.IO.Path.GetExtension(s);

								sFilePath = s;

								if (!File.Exists(sFilePath))
								{
									FMessageBox.Show("Selected file not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
									return;
								}
								if (extension == ".zip")
								{
									string tempFileLocation = AppDomain.CurrentDomain.BaseDirectory.ToString();
									string unZipLocation = tempFileLocation + "GSTExtractJson";
									unZipLocation = tempFileLocation.Substring(0, 3) + "GSTExtractJson";
									if (Directory.Exists(unZipLocation))
									{
										Directory.Delete(unZipLocation, true);
									}
									if (!Directory.Exists(unZipLocation))
									{
										Directory.CreateDirectory(unZipLocation);
									}
									ZipFile.ExtractToDirectory(sFilePath, unZipLocation);
									sFilePath = unZipLocation;

									if (!Directory.Exists(sFilePath))
									{
										FMessageBox.Show("Selected directory not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}
									DirectoryInfo directoryInfo = new DirectoryInfo(sFilePath);
									FileInfo[] ArrayFiles = directoryInfo.GetFiles();
									if (ArrayFiles != null && ArrayFiles.Count() > 0)
									{
										foreach (var item in ArrayFiles)
										{
											sFilePath = item.FullName;
											if (!File.Exists(sFilePath))
											{
												FMessageBox.Show("Selected file not exist.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
												return;
											}
											if (!string.IsNullOrWhiteSpace(sFilePath))
											{
												extension = Path.GetExtension(sFilePath);
											}
											// Excel inside a zip. GetExcelData parses the sheet
											// for the chosen date option, and the run then stops
											// on a template mismatch, on a non-empty ErrMsg, on a
											// GSTIN different from gstn or on a return period
											// different from strReturnPeriod. dataFromExcel holds
											// only the last Excel file read.
											if (extension == ".xls" || extension == ".xlsx")
											{
												iSource = 2;
												bool isExcelTemplateNotmatch = false;
												dataFromExcel = objBLG2B.GetExcelData(cmbDateOption.Text, sFilePath, ref isExcelTemplateNotmatch);
												if (isExcelTemplateNotmatch)
												{
													FMessageBox.Show("Excel Template not matched.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													return;
												}
												if (!string.IsNullOrWhiteSpace(dataFromExcel.ErrMsg))
												{
													FMessageBox.Show(dataFromExcel.ErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													return;
												}
												// The GSTIN comparison is an exact, case-sensitive
												// string match. The message names the tag when one
												// is in use and the preferences otherwise.
												if (dataFromExcel.GSTIN != gstn)
												{
													if (!string.IsNullOrWhiteSpace(sTag))
													{
														FMessageBox.Show("The file provided does not belong to the GSTIN defined in in the selected " + sTag + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													}
													else
													{
														FMessageBox.Show("The file provided does not belong to the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													}
													return;
												}
												if (dataFromExcel.ReturnPeriod != strReturnPeriod)
												{
													FMessageBox.Show("The file does not belong to the selected " + cmbMonth.Text + ". Provide correct file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													return;
												}

											}
											else if (extension == ".json")
											{
												// JSON inside a zip. Whitespace-only text stops the
												// run. Otherwise the text is deserialized into a
												// GSTR2B_Data object and merged into objGSTR2B.
												iSource = 1;
												string jsDatajson = File.ReadAllText(sFilePath);
												if (string.IsNullOrWhiteSpace(jsDatajson))
												{
													FMessageBox.Show("No data found in imported file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													return;
												}
												GSTR2B_Data objFileGSTR2B = new GSTR2B_Data();
												objFileGSTR2B = JsonConvert.DeserializeObject<GSTR2B_Data>(jsDatajson);

												// Merge rules: the first file becomes the
												// accumulator as a whole. After that, if the
												// accumulator has no docdata, it takes the file's
												// docdata. If both have docdata, each section list
												// is appended, with a missing target list started
												// empty.
												if (objGSTR2B.data == null)
												{
													objGSTR2B = objFileGSTR2B;
												}
												else
												{
													if (objGSTR2B.data != null)
													{
														if (objFileGSTR2B.data.docdata != null && objGSTR2B.data.docdata == null)
														{
															objGSTR2B.data.docdata = objFileGSTR2B.data.docdata;
														}
														else if (objFileGSTR2B.data.docdata != null)
														{
															// Each section is appended in its own try block, and
															// any exception ends the run with "Invalid Json
															// file.". Order is kept, so b2b with 3 entries
															// followed by a file with 2 gives 5, with the
															// earlier file's entries first.
															try
															{
																if (objFileGSTR2B.data.docdata.b2b != null)
																{
																	if (objGSTR2B.data.docdata.b2b == null)
																	{
																		objGSTR2B.data.docdata.b2b = new List<global::TelsaRix.Schema.Models.GSTR2B.B2b>();
																		objGSTR2B.data.docdata.b2b = objGSTR2B.data.docdata.b2b.Concat(objFileGSTR2B.data.docdata.b2b).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.b2b = objGSTR2B.data.docdata.b2b.Concat(objFileGSTR2B.data.docdata.b2b).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.b2ba != null)
																{
																	if (objGSTR2B.data.docdata.b2ba == null)
																	{
																		objGSTR2B.data.docdata.b2ba = new List<global::TelsaRix.Schema.Models.GSTR2B.B2ba>();
																		objGSTR2B.data.docdata.b2ba = objGSTR2B.data.docdata.b2ba.Concat(objFileGSTR2B.data.docdata.b2ba).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.b2ba = objGSTR2B.data.docdata.b2ba.Concat(objFileGSTR2B.data.docdata.b2ba).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.cdnr != null)
																{
																	if (objGSTR2B.data.docdata.cdnr == null)
																	{
																		objGSTR2B.data.docdata.cdnr = new List<global::TelsaRix.Schema.Models.GSTR2B.Cdnr>();
																		objGSTR2B.data.docdata.cdnr = objGSTR2B.data.docdata.cdnr.Concat(objFileGSTR2B.data.docdata.cdnr).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.cdnr = objGSTR2B.data.docdata.cdnr.Concat(objFileGSTR2B.data.docdata.cdnr).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.cdnra != null)
																{
																	if (objGSTR2B.data.docdata.cdnra == null)
																	{
																		objGSTR2B.data.docdata.cdnra = new List<global::TelsaRix.Schema.Models.GSTR2B.Cdnra>();
																		objGSTR2B.data.docdata.cdnra = objGSTR2B.data.docdata.cdnra.Concat(objFileGSTR2B.data.docdata.cdnra).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.cdnra = objGSTR2B.data.docdata.cdnra.Concat(objFileGSTR2B.data.docdata.cdnra).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.isd != null)
																{
																	if (objGSTR2B.data.docdata.isd == null)
																	{
																		objGSTR2B.data.docdata.isd = new List<global::TelsaRix.Schema.Models.GSTR2B.Isd>();
																		objGSTR2B.data.docdata.isd = objGSTR2B.data.docdata.isd.Concat(objFileGSTR2B.data.docdata.isd).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.isd = objGSTR2B.data.docdata.isd.Concat(objFileGSTR2B.data.docdata.isd).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.isda != null)
																{
																	if (objGSTR2B.data.docdata.isda == null)
																	{
																		objGSTR2B.data.docdata.isda = new List<global::TelsaRix.Schema.Models.GSTR2B.Isda>();
																		objGSTR2B.data.docdata.isda = objGSTR2B.data.docdata.isda.Concat(objFileGSTR2B.data.docdata.isda).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.isda = objGSTR2B.data.docdata.isda.Concat(objFileGSTR2B.data.docdata.isda).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.impg != null)
																{
																	if (objGSTR2B.data.docdata.impg == null)
																	{
																		objGSTR2B.data.docdata.impg = new List<global::TelsaRix.Schema.Models.GSTR2B.Impg>();
																		objGSTR2B.data.docdata.impg = objGSTR2B.data.docdata.impg.Concat(objFileGSTR2B.data.docdata.impg).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.impg = objGSTR2B.data.docdata.impg.Concat(objFileGSTR2B.data.docdata.impg).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.docdata.impgsez != null)
																{
																	if (objGSTR2B.data.docdata.impgsez == null)
																	{
																		objGSTR2B.data.docdata.impgsez = new List<global::TelsaRix.Schema.Models.GSTR2B.Impgsez>();
																		objGSTR2B.data.docdata.impgsez = objGSTR2B.data.docdata.impgsez.Concat(objFileGSTR2B.data.docdata.impgsez).ToList();
																	}
																	else
																	{
																		objGSTR2B.data.docdata.impgsez = objGSTR2B.data.docdata.impgsez.Concat(objFileGSTR2B.data.docdata.impgsez).ToList();
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
														}
														else
														{
															// Taken when the incoming file has no docdata. Its
															// itcsumm replaces the accumulated one, with no
															// merge. Its cpsumm is copied whole if none is held
															// yet, and otherwise each cpsumm list is appended in
															// the same way as the docdata lists.
															try
															{
																if (objFileGSTR2B.data.itcsumm != null)
																{
																	if (objGSTR2B.data.itcsumm == null)
																	{

																		objGSTR2B.data.itcsumm = new Itcsumm();
																		objGSTR2B.data.itcsumm = objFileGSTR2B.data.itcsumm;
																	}
																	else
																	{
																		objGSTR2B.data.itcsumm = objFileGSTR2B.data.itcsumm;
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
															try
															{
																if (objFileGSTR2B.data.cpsumm != null)
																{
																	if (objGSTR2B.data.cpsumm == null)
																	{
																		objGSTR2B.data.cpsumm = new Cpsumm();
																		objGSTR2B.data.cpsumm = objFileGSTR2B.data.cpsumm;
																	}
																	else
																	{
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.b2b != null)
																			{
																				if (objGSTR2B.data.cpsumm.b2b == null)
																				{
																					objGSTR2B.data.cpsumm.b2b = new List<CpsummB2b>();
																					objGSTR2B.data.cpsumm.b2b = objGSTR2B.data.cpsumm.b2b.Concat(objFileGSTR2B.data.cpsumm.b2b).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.b2b = objGSTR2B.data.cpsumm.b2b.Concat(objFileGSTR2B.data.cpsumm.b2b).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}

																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.b2ba != null)
																			{
																				if (objGSTR2B.data.cpsumm.b2ba == null)
																				{
																					objGSTR2B.data.cpsumm.b2ba = new List<CpsummB2b>();
																					objGSTR2B.data.cpsumm.b2ba = objGSTR2B.data.cpsumm.b2ba.Concat(objFileGSTR2B.data.cpsumm.b2ba).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.b2ba = objGSTR2B.data.cpsumm.b2ba.Concat(objFileGSTR2B.data.cpsumm.b2ba).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.cdnr != null)
																			{
																				if (objGSTR2B.data.cpsumm.cdnr == null)
																				{
																					objGSTR2B.data.cpsumm.cdnr = new List<CpsummCdnr>();
																					objGSTR2B.data.cpsumm.cdnr = objGSTR2B.data.cpsumm.cdnr.Concat(objFileGSTR2B.data.cpsumm.cdnr).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.cdnr = objGSTR2B.data.cpsumm.cdnr.Concat(objFileGSTR2B.data.cpsumm.cdnr).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.cdnra != null)
																			{
																				if (objGSTR2B.data.cpsumm.cdnra == null)
																				{
																					objGSTR2B.data.cpsumm.cdnra = new List<CpsummCdnr>();
																					objGSTR2B.data.cpsumm.cdnra = objGSTR2B.data.cpsumm.cdnra.Concat(objFileGSTR2B.data.cpsumm.cdnra).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.cdnra = objGSTR2B.data.cpsumm.cdnra.Concat(objFileGSTR2B.data.cpsumm.cdnra).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.isd != null)
																			{
																				if (objGSTR2B.data.cpsumm.isd == null)
																				{
																					objGSTR2B.data.cpsumm.isd = new List<CpsummIsd>();
																					objGSTR2B.data.cpsumm.isd = objGSTR2B.data.cpsumm.isd.Concat(objFileGSTR2B.data.cpsumm.isd).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.isd = objGSTR2B.data.cpsumm.isd.Concat(objFileGSTR2B.data.cpsumm.isd).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.isda != null)
																			{
																				if (objGSTR2B.data.cpsumm.isda == null)
																				{
																					objGSTR2B.data.cpsumm.isda = new List<CpsummIsd>();
																					objGSTR2B.data.cpsumm.isda = objGSTR2B.data.cpsumm.isda.Concat(objFileGSTR2B.data.cpsumm.isda).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.isda = objGSTR2B.data.cpsumm.isda.Concat(objFileGSTR2B.data.cpsumm.isda).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																		try
																		{
																			if (objFileGSTR2B.data.cpsumm.impgsez != null)
																			{
																				if (objGSTR2B.data.cpsumm.impgsez == null)
																				{
																					objGSTR2B.data.cpsumm.impgsez = new List<CpsummImpgsez>();
																					objGSTR2B.data.cpsumm.impgsez = objGSTR2B.data.cpsumm.impgsez.Concat(objFileGSTR2B.data.cpsumm.impgsez).ToList();
																				}
																				else
																				{
																					objGSTR2B.data.cpsumm.impgsez = objGSTR2B.data.cpsumm.impgsez.Concat(objFileGSTR2B.data.cpsumm.impgsez).ToList();
																				}
																			}
																		}
																		catch (Exception ex)
																		{
																			FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																			return;
																		}
																	}
																}
															}
															catch (Exception ex)
															{
																FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																return;
															}
														}

														// The three month summaries are not combined. Each
														// one is overwritten whenever a later file supplies
														// it, so the last file carrying m1Sum, m2Sum or
														// m3Sum decides the value.
														if (objFileGSTR2B.data.m1Sum != null)
														{
															if (objGSTR2B.data.m1Sum == null)
															{
																objGSTR2B.data.m1Sum = new Mthsumm();
																objGSTR2B.data.m1Sum = objFileGSTR2B.data.m1Sum;
															}
															else
															{
																objGSTR2B.data.m1Sum = objFileGSTR2B.data.m1Sum;
															}
														}
														if (objFileGSTR2B.data.m2Sum != null)
														{
															if (objGSTR2B.data.m2Sum == null)
															{
																objGSTR2B.data.m2Sum = new Mthsumm();
																objGSTR2B.data.m2Sum = objFileGSTR2B.data.m2Sum;
															}
															else
															{
																objGSTR2B.data.m2Sum = objFileGSTR2B.data.m2Sum;
															}
														}
														if (objFileGSTR2B.data.m3Sum != null)
														{
															if (objGSTR2B.data.m3Sum == null)
															{
																objGSTR2B.data.m3Sum = new Mthsumm();
																objGSTR2B.data.m3Sum = objFileGSTR2B.data.m3Sum;
															}
															else
															{
																objGSTR2B.data.m3Sum = objFileGSTR2B.data.m3Sum;
															}
														}
													}
												}
												// Each file's own gstin and rtnprd are checked.
												if (objFileGSTR2B.data.gstin != gstn)
												{
													if (!string.IsNullOrWhiteSpace(sTag))
													{
														FMessageBox.Show("The file provided does not belong to the GSTIN defined in in the selected " + sTag + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													}
													else
													{
														FMessageBox.Show("The file provided does not belong to the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													}
													return;
												}
												if (objFileGSTR2B.data.rtnprd != strReturnPeriod)
												{
													FMessageBox.Show("The file does not belong to the selected " + cmbMonth.Text + ". Provide correct file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
													return;
												}
											}
										}
									}
									else
									{
										FMessageBox.Show("No file found in imported zip file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
										return;
									}

								}
								else
								{
									// A path that is not a zip is read directly. Its extension is
									// recomputed from the same path, so it matches the one taken
									// at the top of the loop.
									if (!string.IsNullOrWhiteSpace(sFilePath))
									{
										extension = Path.GetExtension(sFilePath);
									}
									// Same Excel steps and checks as for a file inside a zip.
									// Because the first pass allows at most one listed Excel file,
									// dataFromExcel here comes from that file unless a zip later
									// in the list also holds one.
									if (extension == ".xls" || extension == ".xlsx")
									{
										iSource = 2;
										bool isExcelTemplateNotmatch = false;
										dataFromExcel = objBLG2B.GetExcelData(cmbDateOption.Text, sFilePath, ref isExcelTemplateNotmatch);
										if (isExcelTemplateNotmatch)
										{
											FMessageBox.Show("Excel Template not matched.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											return;
										}
										if (!string.IsNullOrWhiteSpace(dataFromExcel.ErrMsg))
										{
											FMessageBox.Show(dataFromExcel.ErrMsg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											return;
										}
										if (dataFromExcel.GSTIN != gstn)
										{
											if (!string.IsNullOrWhiteSpace(sTag))
											{
												FMessageBox.Show("The file provided does not belong to the GSTIN defined in in the selected " + sTag + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											}
											else
											{
												FMessageBox.Show("The file provided does not belong to the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											}
											return;
										}
										if (dataFromExcel.ReturnPeriod != strReturnPeriod)
										{
											FMessageBox.Show("The file does not belong to the selected " + cmbMonth.Text + ". Provide correct file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											return;
										}

									}
									else if (extension == ".json")
									{
										// Top-level JSON, read and merged under the same rules as
										// JSON inside a zip. Here the merge only runs when the
										// incoming file has data, so a file whose data is null
										// leaves the accumulated content as it was.
										iSource = 1;
										string jsDatajson = File.ReadAllText(sFilePath);

										if (string.IsNullOrWhiteSpace(jsDatajson))
										{
											FMessageBox.Show("No data found in imported file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
											return;
										}
										GSTR2B_Data objFileGSTR2B = new GSTR2B_Data();
										objFileGSTR2B = JsonConvert.DeserializeObject<GSTR2B_Data>(jsDatajson);

										if (objGSTR2B.data == null)
										{
											objGSTR2B = objFileGSTR2B;
										}
										else
										{
											if (objFileGSTR2B.data != null)
											{
												if (objFileGSTR2B.data.docdata != null && objGSTR2B.data.docdata == null)
												{
													objGSTR2B.data.docdata = objFileGSTR2B.data.docdata;
												}
												else if (objFileGSTR2B.data.docdata != null)
												{
													// As with the zip branch, each docdata section is
													// appended separately with new items after existing
													// ones, and a failure in any section stops the run
													// with the invalid-file message.
													try
													{
														if (objFileGSTR2B.data.docdata.b2b != null)
														{
															if (objGSTR2B.data.docdata.b2b == null)
															{
																objGSTR2B.data.docdata.b2b = new List<global::TelsaRix.Schema.Models.GSTR2B.B2b>();
																objGSTR2B.data.docdata.b2b = objGSTR2B.data.docdata.b2b.Concat(objFileGSTR2B.data.docdata.b2b).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.b2b = objGSTR2B.data.docdata.b2b.Concat(objFileGSTR2B.data.docdata.b2b).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.b2ba != null)
														{
															if (objGSTR2B.data.docdata.b2ba == null)
															{
																objGSTR2B.data.docdata.b2ba = new List<global::TelsaRix.Schema.Models.GSTR2B.B2ba>();
																objGSTR2B.data.docdata.b2ba = objGSTR2B.data.docdata.b2ba.Concat(objFileGSTR2B.data.docdata.b2ba).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.b2ba = objGSTR2B.data.docdata.b2ba.Concat(objFileGSTR2B.data.docdata.b2ba).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.cdnr != null)
														{
															if (objGSTR2B.data.docdata.cdnr == null)
															{
																objGSTR2B.data.docdata.cdnr = new List<global::TelsaRix.Schema.Models.GSTR2B.Cdnr>();
																objGSTR2B.data.docdata.cdnr = objGSTR2B.data.docdata.cdnr.Concat(objFileGSTR2B.data.docdata.cdnr).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.cdnr = objGSTR2B.data.docdata.cdnr.Concat(objFileGSTR2B.data.docdata.cdnr).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.cdnra != null)
														{
															if (objGSTR2B.data.docdata.cdnra == null)
															{
																objGSTR2B.data.docdata.cdnra = new List<global::TelsaRix.Schema.Models.GSTR2B.Cdnra>();
																objGSTR2B.data.docdata.cdnra = objGSTR2B.data.docdata.cdnra.Concat(objFileGSTR2B.data.docdata.cdnra).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.cdnra = objGSTR2B.data.docdata.cdnra.Concat(objFileGSTR2B.data.docdata.cdnra).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.isd != null)
														{
															if (objGSTR2B.data.docdata.isd == null)
															{
																objGSTR2B.data.docdata.isd = new List<global::TelsaRix.Schema.Models.GSTR2B.Isd>();
																objGSTR2B.data.docdata.isd = objGSTR2B.data.docdata.isd.Concat(objFileGSTR2B.data.docdata.isd).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.isd = objGSTR2B.data.docdata.isd.Concat(objFileGSTR2B.data.docdata.isd).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.isda != null)
														{
															if (objGSTR2B.data.docdata.isda == null)
															{
																objGSTR2B.data.docdata.isda = new List<global::TelsaRix.Schema.Models.GSTR2B.Isda>();
																objGSTR2B.data.docdata.isda = objGSTR2B.data.docdata.isda.Concat(objFileGSTR2B.data.docdata.isda).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.isda = objGSTR2B.data.docdata.isda.Concat(objFileGSTR2B.data.docdata.isda).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.impg != null)
														{
															if (objGSTR2B.data.docdata.impg == null)
															{
																objGSTR2B.data.docdata.impg = new List<global::TelsaRix.Schema.Models.GSTR2B.Impg>();
																objGSTR2B.data.docdata.impg = objGSTR2B.data.docdata.impg.Concat(objFileGSTR2B.data.docdata.impg).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.impg = objGSTR2B.data.docdata.impg.Concat(objFileGSTR2B.data.docdata.impg).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.docdata.impgsez != null)
														{
															if (objGSTR2B.data.docdata.impgsez == null)
															{
																objGSTR2B.data.docdata.impgsez = new List<global::TelsaRix.Schema.Models.GSTR2B.Impgsez>();
																objGSTR2B.data.docdata.impgsez = objGSTR2B.data.docdata.impgsez.Concat(objFileGSTR2B.data.docdata.impgsez).ToList();
															}
															else
															{
																objGSTR2B.data.docdata.impgsez = objGSTR2B.data.docdata.impgsez.Concat(objFileGSTR2B.data.docdata.impgsez).ToList();
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
												}
												else
												{
													// Incoming file without docdata: itcsumm is replaced
													// wholesale and the cpsumm lists are appended one by
													// one. The outer try catches anything thrown while
													// handling cpsumm as a whole.
													try
													{
														if (objFileGSTR2B.data.itcsumm != null)
														{
															if (objGSTR2B.data.itcsumm == null)
															{

																objGSTR2B.data.itcsumm = new Itcsumm();
																objGSTR2B.data.itcsumm = objFileGSTR2B.data.itcsumm;
															}
															else
															{
																objGSTR2B.data.itcsumm = objFileGSTR2B.data.itcsumm;
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
													try
													{
														if (objFileGSTR2B.data.cpsumm != null)
														{
															if (objGSTR2B.data.cpsumm == null)
															{
																objGSTR2B.data.cpsumm = new Cpsumm();
																objGSTR2B.data.cpsumm = objFileGSTR2B.data.cpsumm;
															}
															else
															{
																try
																{
																	if (objFileGSTR2B.data.cpsumm.b2b != null)
																	{
																		if (objGSTR2B.data.cpsumm.b2b == null)
																		{
																			objGSTR2B.data.cpsumm.b2b = new List<CpsummB2b>();
																			objGSTR2B.data.cpsumm.b2b = objGSTR2B.data.cpsumm.b2b.Concat(objFileGSTR2B.data.cpsumm.b2b).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.b2b = objGSTR2B.data.cpsumm.b2b.Concat(objFileGSTR2B.data.cpsumm.b2b).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}

																try
																{
																	if (objFileGSTR2B.data.cpsumm.b2ba != null)
																	{
																		if (objGSTR2B.data.cpsumm.b2ba == null)
																		{
																			objGSTR2B.data.cpsumm.b2ba = new List<CpsummB2b>();
																			objGSTR2B.data.cpsumm.b2ba = objGSTR2B.data.cpsumm.b2ba.Concat(objFileGSTR2B.data.cpsumm.b2ba).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.b2ba = objGSTR2B.data.cpsumm.b2ba.Concat(objFileGSTR2B.data.cpsumm.b2ba).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
																try
																{
																	if (objFileGSTR2B.data.cpsumm.cdnr != null)
																	{
																		if (objGSTR2B.data.cpsumm.cdnr == null)
																		{
																			objGSTR2B.data.cpsumm.cdnr = new List<CpsummCdnr>();
																			objGSTR2B.data.cpsumm.cdnr = objGSTR2B.data.cpsumm.cdnr.Concat(objFileGSTR2B.data.cpsumm.cdnr).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.cdnr = objGSTR2B.data.cpsumm.cdnr.Concat(objFileGSTR2B.data.cpsumm.cdnr).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
																try
																{
																	if (objFileGSTR2B.data.cpsumm.cdnra != null)
																	{
																		if (objGSTR2B.data.cpsumm.cdnra == null)
																		{
																			objGSTR2B.data.cpsumm.cdnra = new List<CpsummCdnr>();
																			objGSTR2B.data.cpsumm.cdnra = objGSTR2B.data.cpsumm.cdnra.Concat(objFileGSTR2B.data.cpsumm.cdnra).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.cdnra = objGSTR2B.data.cpsumm.cdnra.Concat(objFileGSTR2B.data.cpsumm.cdnra).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
																try
																{
																	if (objFileGSTR2B.data.cpsumm.isd != null)
																	{
																		if (objGSTR2B.data.cpsumm.isd == null)
																		{
																			objGSTR2B.data.cpsumm.isd = new List<CpsummIsd>();
																			objGSTR2B.data.cpsumm.isd = objGSTR2B.data.cpsumm.isd.Concat(objFileGSTR2B.data.cpsumm.isd).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.isd = objGSTR2B.data.cpsumm.isd.Concat(objFileGSTR2B.data.cpsumm.isd).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
																try
																{
																	if (objFileGSTR2B.data.cpsumm.isda != null)
																	{
																		if (objGSTR2B.data.cpsumm.isda == null)
																		{
																			objGSTR2B.data.cpsumm.isda = new List<CpsummIsd>();
																			objGSTR2B.data.cpsumm.isda = objGSTR2B.data.cpsumm.isda.Concat(objFileGSTR2B.data.cpsumm.isda).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.isda = objGSTR2B.data.cpsumm.isda.Concat(objFileGSTR2B.data.cpsumm.isda).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
																try
																{
																	if (objFileGSTR2B.data.cpsumm.impgsez != null)
																	{
																		if (objGSTR2B.data.cpsumm.impgsez == null)
																		{
																			objGSTR2B.data.cpsumm.impgsez = new List<CpsummImpgsez>();
																			objGSTR2B.data.cpsumm.impgsez = objGSTR2B.data.cpsumm.impgsez.Concat(objFileGSTR2B.data.cpsumm.impgsez).ToList();
																		}
																		else
																		{
																			objGSTR2B.data.cpsumm.impgsez = objGSTR2B.data.cpsumm.impgsez.Concat(objFileGSTR2B.data.cpsumm.impgsez).ToList();
																		}
																	}
																}
																catch (Exception ex)
																{
																	FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
																	return;
																}
															}
														}
													}
													catch (Exception ex)
													{
														FMessageBox.Show("Invalid Json file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
														return;
													}
												}
												// The month summaries again follow a last-file-wins
												// rule rather than being combined.
												if (objFileGSTR2B.data.m1Sum != null)
												{
													if (objGSTR2B.data.m1Sum == null)
													{
														objGSTR2B.data.m1Sum = new Mthsumm();
														objGSTR2B.data.m1Sum = objFileGSTR2B.data.m1Sum;
													}
													else
													{
														objGSTR2B.data.m1Sum = objFileGSTR2B.data.m1Sum;
													}
												}
												if (objFileGSTR2B.data.m2Sum != null)
												{
													if (objGSTR2B.data.m2Sum == null)
													{
														objGSTR2B.data.m2Sum = new Mthsumm();
														objGSTR2B.data.m2Sum = objFileGSTR2B.data.m2Sum;
													}
													else
													{
														objGSTR2B.data.m2Sum = objFileGSTR2B.data.m2Sum;
													}
												}
												if (objFileGSTR2B.data.m3Sum != null)
												{
													if (objGSTR2B.data.m3Sum == null)
													{
														objGSTR2B.data.m3Sum = new Mthsumm();
														objGSTR2B.data.m3Sum = objFileGSTR2B.data.m3Sum;
													}
													else
													{
														objGSTR2B.data.m3Sum = objFileGSTR2B.data.m3Sum;
													}
												}
											}
										}
										// The checks are guarded because a file can lack data.
										if (objFileGSTR2B.data != null)
										{
											if (objFileGSTR2B.data.gstin != gstn)
											{
												if (!string.IsNullOrWhiteSpace(sTag))
												{
													FMessageBox.Show("The file provided does not belong to the GSTIN defined in in the selected " + sTag + ".", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
												}
												else
												{
													FMessageBox.Show("The file provided does not belong to the GSTIN defined in GST Preferences.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
												}
												return;
											}
											if (objFileGSTR2B.data.rtnprd != strReturnPeriod)
											{
												FMessageBox.Show("The file does not belong to the selected " + cmbMonth.Text + ". Provide correct file.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
												return;
											}
										}
									}
								}
							}
						}
					}
					// Every input is handed over in one call: data source, file kind, preferences,
					// period text and keys, date and tag fragments, filter, flags, period object,
					// merged JSON and Excel data. For rdoOFD and Online runs the JSON object is
					// still empty and dataFromExcel is null. sExceptions comes back through ref.
					SetProgressBarValue(20);
					G2BITC eligibilitydata = objBLG2B.GetGSTR2BData(iCompId, iYearId, iDataSource, iSource, objPref, cmbDateOption.Text,
						sMonth, selectedMonth, dteQ, sTagQry, chktxpy, iNew, igstr1a, objG2Date, false, objGSTR2B,
						dataFromExcel, ref sExceptions);
					// A non-empty Message from the business layer stops the run before _G2BData is
					// assigned, so the previously stored result stays in place.
					if (!string.IsNullOrWhiteSpace(eligibilitydata.Message))
					{
						FMessageBox.Show(eligibilitydata.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
					SetProgressBarValue(40);
					_G2BData = eligibilitydata;
					// sExceptions is handed to Process.Start, so it holds something the shell can
					// open, such as a log file path. It is opened only if the user answers Yes,
					// and the run goes on either way.
					if (!string.IsNullOrWhiteSpace(sExceptions))
					{
						MessageBoxResult result = FMessageBox.Show("Some transactions are not valid to Export. Do you want to check the log? ", "Focus8GST", MessageBoxButton.YesNo, MessageBoxImage.Question);

						if (result == MessageBoxResult.Yes)
						{
							System.Diagnostics.Process.Start(sExceptions);
						}
					}

					// Grid output binds the ITC grids and then the detail grids from the same
					// result. It then switches the view from the main page to grdreport and keeps
					// the detailed report hidden.
					if (cmbOutput.SelectedIndex == 0)
					{
						BindDataToGSTR2BITCReportGrids(eligibilitydata);
						BindDataToGSTR2BDetailsReportGrids(eligibilitydata);
						grdmainPage.Visibility = Visibility.Collapsed;
						grdreport.Visibility = System.Windows.Visibility.Visible;
						grdDetailedreport.Visibility = System.Windows.Visibility.Collapsed;
						SetProgressBarValue(100);
					}
					else
					{
						// The export copies a template from the "GST Template" folder under the
						// base directory. Quarterly runs use a separate quarter template, and
						// every other option uses the standard one.
						string tempFileLocation = AppDomain.CurrentDomain.BaseDirectory.ToString();
						string sGST_TemplatePath = tempFileLocation + "GST Template";
						string sFileName = "DradeVelR2B_Reconciliation_Report.xlsx";
						if (cmbDateOption.Text == "Quarterly")
						{
							sFileName = "DradeVelR2B_Reconciliation_Quarter_Report.xlsx";
						}
						string sSourcepath = sGST_TemplatePath + @"\" + sFileName;
						if (File.Exists(sSourcepath))
						{
							string DocPath = string.Empty;

							// Output goes to a "GSTR2B Upload" folder under the base directory,
							// which is created when missing. For a quarter the name looks like
							// "April-June" + iYear + "_143005_" + gstn + ".xlsx". The time stamp
							// keeps repeated exports of one period from reusing a name.
							DocPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "GSTR2B Upload";
							if (!System.IO.Directory.Exists(DocPath))
								System.IO.Directory.CreateDirectory(DocPath);
							sExcelFilepath = DocPath + @"\" + sMonthName + iYear + "_" + System.DateTime.Now.ToString("HHmmss") +
											 "_" + gstn + ".xlsx";
							SetProgressBarValue(60);
							string mesg2 = string.Empty;
							// The company name is looked up for iMultiTag, so in tag mode it
							// follows the selected tag. The template is filled with the result,
							// that name, sellarGSTIN and the period labels, and problems come back
							// through mesg2.
							string companyName = new BLGSTR2B().GetGSTINCompanyName(iCompId, iMultiTag);
							bool isupload = new BLGSTR2B().UploadDataToExcelTemplate(cmbDateOption.Text,
								sSourcepath, sExcelFilepath, eligibilitydata,
								companyName, sellarGSTIN, iYear, sMonthName, ref mesg2);
							// After a successful upload the new workbook is opened through the
							// shell. On failure the business-layer message is shown, with a
							// generic text when that message is empty.
							if (isupload)
							{
								SetProgressBarValue(100);
								FMessageBox.Show("Exported successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
								System.Diagnostics.Process.Start(sExcelFilepath);
							}
							else
							{
								if (!string.IsNullOrWhiteSpace(mesg2))
								{
									FMessageBox.Show(mesg2, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
								}
								else
								{
									FMessageBox.Show("Export failed.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
								}
							}
						}
						else
						{
							// A missing template only shows an information message. The run still
							// falls through to the "Done." status below.
							FMessageBox.Show("GSTR2B upload template file(" + sFileName + ") does not exists in GST Template folder.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
						}
					}
					#endregion
					// Reached only when no earlier return fired. This is the one place that sets
					// the final status text and shows the status bar again.
					lblStausMsg.Content = "Done.";
					StatusBarVisibilty(true);

				} //using (new OverrideCursor(Cursors.Wait))
			}));
		}
	}
}
