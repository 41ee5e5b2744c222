#region Assembly Reference
using Focus.DatabaseFactory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using Focus.Common.BL;
#endregion

// ReSharper disable once CheckNamespace
namespace Focus.Masters.BL
{
	public partial class MasterCustomization
	{
		/// <summary>
		/// Creation of Rules on masters
		/// </summary>
		/// <returns>SUCCESS- True and Failure - False</returns>
		public bool CreateOrModifyRulesOnMaster(MasterImportExportData objMasterImportExportData, Focus.Masters.DataStructs.Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
		{

			if (this.m_db == null)
			{
				m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
			}
			for (int iMasterCount = 0; iMasterCount < objMasterImportExportData.Masters.Length; iMasterCount++)
			{
				Rules [] objRules = null;
				// A name match alone treats the master as existing; the first master with that
				// name supplies the existing rules.
				if (arrExistingMasters!=null && arrExistingMasters.Length>0 && arrExistingMasters.Select(p => p.MasterName).Contains(objMasterImportExportData.Masters[iMasterCount].MasterName))
                {
					Rules [] existingRules = arrExistingMasters.Where(p => p.MasterName == objMasterImportExportData.Masters[iMasterCount].MasterName).First().Rules;
					if (existingRules != null && existingRules.Length > 0)
					{
						// When imported rules are null or empty, objRules stays null and nothing
						// is created for this master.
						if (objMasterImportExportData.Masters[iMasterCount].Rules != null && objMasterImportExportData.Masters[iMasterCount].Rules.Length > 0)
						{
							string [] arrToImport = new string[0];
							// Only rule names absent from the existing master are imported, so a
							// rule that exists by name is never updated. Example: import {A, B,
							// B}, existing {B} gives {A}.
							arrToImport = objMasterImportExportData.Masters[iMasterCount].Rules.Select(p => p.RuleName).Distinct().Except(existingRules.Select(p => p.RuleName).Distinct()).ToArray();
							// Every imported rule carrying a new name is kept, so two imported
							// rules sharing the name A are both created.
							objRules = objMasterImportExportData.Masters[iMasterCount].Rules.Where(p => arrToImport.Distinct().Select(q => q).Contains(p.RuleName)).ToArray();
						}
					}
                    else
                    {
						// The existing master has no rules, so every imported rule is taken as is.
						objRules = objMasterImportExportData.Masters[iMasterCount].Rules;
					}

				}
				else
                {
					objRules = objMasterImportExportData.Masters[iMasterCount].Rules;
				}

				if (objRules != null && objRules.Length > 0)
				{
					for (int index = 0; index < objRules.Length; index++)
					{
						// The incoming id is kept in OldRuleId before RuleId is cleared, so later
						// steps can still match the rule to its source.
						objRules[index].OldRuleId = objRules[index].RuleId;
						objRules[index].RuleId = 0; // For creation, the ruleid will be 0
						// A rule with a null body has no conditions to clear.
						for (int iRuleBdyCnt = 0; objRules[index].RuleBody != null && iRuleBdyCnt < objRules[index].RuleBody.Length; iRuleBdyCnt++)
						{
							// Condition ids are cleared along with RuleId so that the bodies are
							// saved as new rows and not tied to source ids.
							objRules[index].RuleBody[iRuleBdyCnt].RuleConditionId = 0;
						}
					}
					//Create Rules on masters.
					bool blnCreateRules = AddRules(objRules, objMasterImportExportData.Masters[iMasterCount].MasterTypeId, ref strErrorMsg, true, objMasterImportExportData.Masters[iMasterCount].MasterTypeId);
					// Failure is detected through strErrorMsg, not the return value of AddRules,
					// so the message must be empty on entry.
					if (strErrorMsg != "")
					{
						strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :" + "Rules Creation...";
						// Masters processed before the failing one keep the rules already created
						// for them.
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// this function is to change the field ids present in rules on masters which are created/modified as new fields
		/// </summary>
		/// <param name="objMasterImportExportData"></param>
		private void ChangingFieldIDsInRulesOnMasters(MasterImportExportData objMasterImportExportData)
		{
			// Every field of every table is compared with every rule condition and formatting
			// entry, so the cost grows with fields times rule entries.
			for (int iMasterCount = 0; iMasterCount < objMasterImportExportData.Masters.Length; iMasterCount++)
			{
				HashSet<string> remappedEntries = new HashSet<string>();
				for (int iTabsCount = 0; iTabsCount < objMasterImportExportData.Masters[iMasterCount].Tabs.Length; iTabsCount++)
				{
					for (int iTablesCount = 0; iTablesCount < objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables.Length; iTablesCount++)
					{
						for (int iFieldsCount = 0; iFieldsCount < objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields.Length; iFieldsCount++)
						{
							if (objMasterImportExportData.Masters[iMasterCount].Rules != null && objMasterImportExportData.Masters[iMasterCount].Rules.Length > 0)
							{
								for (int iRuleCount = 0; iRuleCount < objMasterImportExportData.Masters[iMasterCount].Rules.Length; iRuleCount++)
								{
									if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody != null && objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody.Length > 0)
									{
										for (int iRuleBodyCount = 0; iRuleBodyCount < objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody.Length; iRuleBodyCount++)
										{
											// Each field's OldFieldId is looked up in the rules
											// and replaced by its new FieldId; this must run after
											// the fields have received their new ids.
											int iOldFieldId = objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields[iFieldsCount].OldFieldId;

											if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition != null && objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition.Length > 0)
											{
												for (int iRuleCondition = 0; iRuleCondition < objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition.Length; iRuleCondition++)
												{
													// FieldId and LinkID are matched and remapped on
													// their own, so one condition may have either, both
													// or neither rewritten.
													if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].FieldId == iOldFieldId && remappedEntries.Add("CF:" + iRuleCount + ":" + iRuleBodyCount + ":" + iRuleCondition))
													{
														// The old value is saved before it is overwritten.
														// Each entry is remapped at most once.
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].OldFieldId = objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].FieldId;
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].FieldId = objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields[iFieldsCount].FieldId;
													}
													if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].LinkID == iOldFieldId && remappedEntries.Add("CL:" + iRuleCount + ":" + iRuleBodyCount + ":" + iRuleCondition))
													{
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].OldLinkID = objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].LinkID;
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleCondition[iRuleCondition].LinkID = objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields[iFieldsCount].FieldId;
													}
												}
											}

											// Formatting entries follow the same remapping rules
											// as conditions.
											if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting != null && objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting.Length > 0)
											{
												for (int iFormatting = 0; iFormatting < objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting.Length; iFormatting++)
												{
													if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].FieldId == iOldFieldId && remappedEntries.Add("FF:" + iRuleCount + ":" + iRuleBodyCount + ":" + iFormatting))
													{
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].OldFieldId = objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].FieldId;
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].FieldId = objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields[iFieldsCount].FieldId;
													}
													if (objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].LinkID == iOldFieldId && remappedEntries.Add("FL:" + iRuleCount + ":" + iRuleBodyCount + ":" + iFormatting))
													{
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].OldLinkID = objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].LinkID;
														objMasterImportExportData.Masters[iMasterCount].Rules[iRuleCount].RuleBody[iRuleBodyCount].RuleFormatting[iFormatting].LinkID = objMasterImportExportData.Masters[iMasterCount].Tabs[iTabsCount].Tables[iTablesCount].Fields[iFieldsCount].FieldId;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creation of EmbededModules  on masters. and detecting the external Modules which present in existing masters.
		/// </summary>
		/// <returns>SUCCESS- True and Failure - False</returns>
		private bool CreateOrModifyEMOnMaster(MasterImportExportData objMasterImportExportData, Focus.Masters.DataStructs.Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
		{
			for (int iMasterCount = 0; iMasterCount < objMasterImportExportData.Masters.Length; iMasterCount++)
			{
				// Collects the imported modules that the existing master lacks, matched on type,
				// module name, class name and function name together.
				List<ExternalModules> externalModulesForMaster = new List<ExternalModules>();
				if (arrExistingMasters != null && arrExistingMasters.Length > 0 && arrExistingMasters.Select(p => p.MasterName).Contains(objMasterImportExportData.Masters[iMasterCount].MasterName))
				{
					ExternalModules[] existingModules = arrExistingMasters.Where(p => p.MasterName == objMasterImportExportData.Masters[iMasterCount].MasterName).First().ExternalModules;
					#region existingModules
					ExternalModules[] eIModules = objMasterImportExportData.Masters[iMasterCount].ExternalModules;
					for (int iRow = 0; eIModules != null && iRow < eIModules.Length; iRow++)
					{
						bool found = false;
						for (int existingModule = 0; existingModules != null && existingModule < existingModules.Length; existingModule++)
						{
							// All four values must be equal for a module to count as present; a
							// difference in any one of them adds it again.
							if (eIModules[iRow].ModuleType == existingModules[existingModule].ModuleType && eIModules[iRow].ModuleName == existingModules[existingModule].ModuleName && eIModules[iRow].ClassName == existingModules[existingModule].ClassName && eIModules[iRow].FunctionName == existingModules[existingModule].FunctionName)
							{
								found = true;
								break;
							}
						}
						if (!found)
							externalModulesForMaster.Add(eIModules[iRow]);

					}
					#endregion
					// With no existing modules the loop above has already collected every imported
					// module, so this replaces the list with the same items.
					if ((existingModules == null || existingModules.Length == 0) && (eIModules != null && eIModules.Length > 0))
					{
						externalModulesForMaster = eIModules.ToList();
					}
				}
				else
				{
					// A null ExternalModules leaves the list empty.
					if (objMasterImportExportData.Masters[iMasterCount].ExternalModules != null)
						externalModulesForMaster = objMasterImportExportData.Masters[iMasterCount].ExternalModules.ToList();
				}
				if (externalModulesForMaster != null && externalModulesForMaster.Count > 0)
				{
					// The list position is passed to AddExternalModuleIE along with the module.
					for (int iRow = 0; iRow < externalModulesForMaster.Count; iRow++)
					{
						//Create EmbededModule on masters.
						bool blnCreateModule = AddExternalModuleIE(externalModulesForMaster[iRow], iRow, objMasterImportExportData.Masters[iMasterCount].MasterTypeId, 0, ref strErrorMsg);
						// Here failure comes from the returned flag, unlike the rule and tab
						// steps, which test strErrorMsg.
						if (!blnCreateModule)
						{
							strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :Creating External Module";
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Creation of InfoPanels on masters
		/// </summary>
		/// <param name="objMasterImportExportData"></param>
		/// <param name="arrExistingMasters"></param>
		/// <param name="iCompanyId"></param>
		/// <param name="strErrorMsg"></param>
		/// <returns></returns>
		private bool CreateOrModifyInfoPanels(MasterImportExportData objMasterImportExportData, Focus.Masters.DataStructs.Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg)
		{
			for (int iMasterCount = 0; iMasterCount < objMasterImportExportData.Masters.Length; iMasterCount++)
			{
				InfoPanel[] objIP = null;
				if (arrExistingMasters != null && arrExistingMasters.Length > 0 && arrExistingMasters.Select(p => p.MasterName).Contains(objMasterImportExportData.Masters[iMasterCount].MasterName))
				{
					InfoPanel[] existingInfoPanels = arrExistingMasters.Where(p => p.MasterName == objMasterImportExportData.Masters[iMasterCount].MasterName).First().InfoPanels;
					// Panels are matched by PanelName only. A null InfoPanels on either master is
					// read as no panels.
					if (objMasterImportExportData.Masters[iMasterCount].InfoPanels != null)
					{
						string[] arrToImport = objMasterImportExportData.Masters[iMasterCount].InfoPanels.Select(p => p.PanelName).Distinct().Except((existingInfoPanels ?? new InfoPanel[0]).Select(p => p.PanelName).Distinct()).ToArray();
						objIP = objMasterImportExportData.Masters[iMasterCount].InfoPanels.Where(p => arrToImport.Distinct().Select(q => q).Contains(p.PanelName)).ToArray();
					}

				}
				else
				{
					objIP = objMasterImportExportData.Masters[iMasterCount].InfoPanels;
				}

				if (objIP != null && objIP.Length > 0)
				{
					for (int iInfoPanels = 0; iInfoPanels < objIP.Length; iInfoPanels++)
					{
						// Clearing PanelId makes SaveInfoPanel create a new panel rather than
						// update one.
						objIP[iInfoPanels].PanelId = 0;

						//Create infoPanels on masters.
						if (SaveInfoPanel(objIP[iInfoPanels], ref strErrorMsg, iCompanyId) == 0)
						{
							strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :" + "Creating InfoPanels ";
							return false;
						}
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Creation for all tabs,tables for masters on masters
		/// </summary>
		/// <param name="objMasterImportExportData"></param>
		/// <param name="arrExistingMasters"></param>
		/// <param name="iCompanyId"></param>
		/// <param name="strErrorMsg"></param>
		/// <param name="objTrans"></param>
		/// <returns></returns>
		private bool CreateAllTabsOfMasters(MasterImportExportData objMasterImportExportData, Focus.Masters.DataStructs.Master[] arrExistingMasters, int iCompanyId, ref string strErrorMsg, ref DbTransaction objTrans)
		{

            if (bWriteLog) FConvert.LogFile("ImportMasters.txt", objMasterImportExportData.Masters.Length + " - Masters Tabs Creation started at " + DateTime.Now.ToString());
            // Old master ids are updated before any tabs are created, so the tab creation works
            // with the updated ids.
            UpdateOldmasterIds(ref objMasterImportExportData);

				//Creation of Tabs,tables

            for (int iIEMaster = 0; iIEMaster < objMasterImportExportData.Masters.Length; iIEMaster++)
                {
                    // The name and the module are checked separately, so a master that matches by
                    // name can also pass when some other master has the same module.
                    if (arrExistingMasters != null && arrExistingMasters.Length > 0 && arrExistingMasters.Select(p => p.MasterName).Contains(objMasterImportExportData.Masters[iIEMaster].MasterName) && arrExistingMasters.Select(p => p.Module).Contains(objMasterImportExportData.Masters[iIEMaster].Module))
                    {
                        if (bWriteLog) FConvert.LogFile("ImportMasters.txt", "Masters Name : " + objMasterImportExportData.Masters[iIEMaster].MasterName + " and Tabs Count=" + objMasterImportExportData.Masters[iIEMaster].Tabs.Length + " at " + DateTime.Now.ToString());
                        // The existing tabs come from the first master with the same name,
                        // whatever its module.
                        CreateTabs(objMasterImportExportData.Masters[iIEMaster].Tabs,
                            arrExistingMasters.First(p => p.MasterName == objMasterImportExportData.Masters[iIEMaster].MasterName).Tabs,
                            objMasterImportExportData.Masters[iIEMaster].MasterTypeId,
                            ref strErrorMsg, iCompanyId, ref objTrans, false);
                        // The error is found through strErrorMsg, so it must be empty on entry,
                        // and the first master that fails ends the loop.
                        if (strErrorMsg != "")
                        {
                            strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :" + "Creating Tabs";
                            return false;
                        }
                    }
                    else
                    {
                        // Passing null existing tabs creates every imported tab as new.
                        CreateTabs(objMasterImportExportData.Masters[iIEMaster].Tabs,
                            null,
                            objMasterImportExportData.Masters[iIEMaster].MasterTypeId,
                            ref strErrorMsg, iCompanyId, ref objTrans, false);
                        if (strErrorMsg != "")
                        {
                            strErrorMsg = strErrorMsg + Environment.NewLine + "Error from :" + "Creating Tabs";
                            return false;
                        }
                    }
                    
                }
            if (bWriteLog) FConvert.LogFile("ImportMasters.txt", objMasterImportExportData.Masters.Length + " - Masters Tabs Creation Ended at " + DateTime.Now.ToString());
            return true;
        }
	}
}
