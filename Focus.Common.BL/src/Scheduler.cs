/*
 * Persists scheduled tasks per company in tCore_Scheduler, keyed by module and id, and reloads the
 * active ones from every company. SaveSchedule assigns an id when needed and inserts or updates
 * the row, storing Params and RecurrenceType as byte arrays through FConvert.ObjectToByteArray.
 * ReloadAll turns them back with FConvert.ByteArrayToObject, so the two conversions must stay
 * symmetric. UpdateLastFired, DeactivateSchedule and DeleteSchedule each run one statement against
 * a single row, and only rows with bActive = 1 are reloaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;

namespace Focus.Common.BL
{
	public class Scheduler : IScheduler
	{
		/// <summary>
		/// Saves objTask in its company's database inside one transaction, rolling back and
		/// rethrowing on any failure. An Id of 0 gets the next id within its module. Both branches
		/// write bActive = 1, so a deactivated task that is saved again becomes active.
		/// </summary>
		public void SaveSchedule(Task objTask)
		{
			Database objDb = null;
			DbCommand objDbCmd = null;

			objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(objTask.CompanyId);
			
			DbConnection objConn = objDb.CreateConnection();
			objConn.Open();
			DbTransaction objTran = objConn.BeginTransaction();
			try
			{
			if (objTask.Id == 0)
			{
				// With no rows for the module, isnull gives 0 and the first id is 1. The range
				// lock is held until the row is written, so concurrent saves get distinct ids.
				objTask.Id = Convert.ToInt32(objDb.ExecuteScalar(objTran, CommandType.Text, string.Format("select isnull(max(iId), 0)+1 Id from tCore_Scheduler with (updlock, holdlock) where iModuleId = {0}", objTask.Module)));
			}

			long iNextFire = 0;
			// iNextFire appears only in the insert branch, so updating an existing row keeps its
			// stored iNextFire.
			iNextFire = (long)objTask.NextFire.Value;

			string strSql = string.Format(@"if exists (select iModuleId from tCore_Scheduler where iModuleId = {0} and iId = {1})
                                    update tCore_Scheduler set vbParams = @Param0, vbRecurrence = @Param1, iLastFired = {2}, iNumRecur = {3}, bActive = {4}
                                    where iModuleId = {0} and iId = {1}
                                    else
                                    insert into tCore_Scheduler (iModuleId, iId, sAssembly, sMethod, vbParams, vbRecurrence, iLastFired, iNumRecur, bActive, iNextFire)
                                    values
                                    ({0}, {1}, @Param2, @Param3, @Param0, @Param1, {2}, {3}, {4}, {5})", objTask.Module, objTask.Id,
																																							objTask.LastFired.Value, objTask.ReccurenceCount, 1, iNextFire);
			objDbCmd = objDb.GetSqlStringCommand(strSql);
			objDb.AddInParameter(objDbCmd, "@Param0", DbType.Binary, FConvert.ObjectToByteArray(objTask.Params));
			objDb.AddInParameter(objDbCmd, "@Param1", DbType.Binary, FConvert.ObjectToByteArray(objTask.RecurrenceType));
			objDb.AddInParameter(objDbCmd, "@Param2", DbType.String, objTask.AssemblyName ?? string.Empty);
			objDb.AddInParameter(objDbCmd, "@Param3", DbType.String, objTask.Method ?? string.Empty);
			objDb.ExecuteNonQuery(objDbCmd, objTran);
			objTran.Commit();
			}
			catch
			{
				objTran.Rollback();
				throw;
			}
			finally
			{
				objConn.Close();
			}

		}

		/// <summary>
		/// Records a firing. Passing bStillActive as false also stops the task from being reloaded.
		/// A missing (module, id) pair updates no rows and raises no error.
		/// </summary>
		public void UpdateLastFired(int iModuleId, int iId, long iLastFired, bool bStillActive, int iCompanyId)
		{
			Database objDb = null;
			DbCommand objDbCmd = null;

			objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

			string strSql = string.Format("update tCore_Scheduler set iLastFired = {0}, bActive = {1} where iModuleId = {2} and iId = {3}", iLastFired, bStillActive ? 1 : 0, iModuleId, iId);
			objDbCmd = objDb.GetSqlStringCommand(strSql);
			objDb.ExecuteNonQuery(objDbCmd);
		}

		/// <summary>
		/// Removes the row outright, unlike DeactivateSchedule, which keeps it with bActive = 0.
		/// </summary>
		public void DeleteSchedule(int iModuleId, int iId, int iCompanyId)
		{
			DbCommand objDbCmd = null;

			Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

			string strSql = string.Format("delete from tCore_Scheduler where iModuleId = {0} and iId = {1}", iModuleId, iId);
			objDbCmd = objDb.GetSqlStringCommand(strSql);
			objDb.ExecuteNonQuery(objDbCmd);
		}

		public void DeactivateSchedule(int iModuleId, int iId, int iCompanyId)
		{
			DbCommand objDbCmd = null;

			Database objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

			string strSql = string.Format("update tCore_Scheduler set bActive = 0 where iModuleId = {0} and iId = {1}", iModuleId, iId);
			objDbCmd = objDb.GetSqlStringCommand(strSql);
			objDb.ExecuteNonQuery(objDbCmd);
		}
		/// <summary>
		/// Collects active tasks from every company listed by Utilities.GetCompanyIdList. A failure
		/// in one company ends the reading for that company, keeps the tasks already added from it
		/// and moves on to the next company. The exception message is kept only in strSql.
		/// </summary>
		public Task[] ReloadAll()
		{
			List<Task> schedules = new List<Task>();
			string strSql = string.Empty;
			string sError = string.Empty;
			int[] iArrCompanies = null;
			Database objDb = null;
			IDataReader objDR = null;

			DbCommand objDbCmd = null;

			Utilities objUtil = new Utilities();
			iArrCompanies = objUtil.GetCompanyIdList(ref sError);

			bool bLocalBankFeedMarkExportNotInCompleteStatus = false;

			for (int i = 0; i < iArrCompanies.Length; i++)
			{
				try
				{
					FConvert.LogFile("ScheduleLog.txt", string.Format("{0} - Initializing scheduler for Company {1}", DateTime.Now, FConvert.CompanyCodeFromId(iArrCompanies[i])));

					objDb = DatabaseFactory.DatabaseWrapper.GetDatabase(iArrCompanies[i]);
					strSql = "select iModuleId, iId, sAssembly, sMethod, vbParams, vbRecurrence, iLastFired, iNumRecur from tCore_Scheduler where bActive = 1";
					objDbCmd = objDb.GetSqlStringCommand(strSql);
					objDR = objDb.ExecuteReader(objDbCmd);
                    // Reset for each company, so the export status update below runs at most once
                    // per company, on its first BankFeedImports task.
                    bLocalBankFeedMarkExportNotInCompleteStatus= false;
					while (objDR.Read())
					{
						Task objTask = new Task();
						objTask.Module = Convert.ToInt32(objDR["iModuleId"]);
						objTask.Id = Convert.ToInt32(objDR["iId"]);
						objTask.AssemblyName = objDR["sAssembly"].ToString();
						objTask.Method = objDR["sMethod"].ToString();
						objTask.Params = (object[])FConvert.ByteArrayToObject((byte[])objDR["vbParams"]);
						objTask.RecurrenceType = (TaskSchedule)FConvert.ByteArrayToObject((byte[])objDR["vbRecurrence"]);
						// iLastFired is read from the stored long as a Gregorian US FDateTime.
						objTask.LastFired = new FDateTime(Convert.ToInt64(objDR["iLastFired"]), CalendarType.GregorianUS);
						objTask.ReccurenceCount = Convert.ToInt32(objDR["iNumRecur"]);
						objTask.CompanyId = iArrCompanies[i];
						schedules.Add(objTask);

						FConvert.LogFile("ScheduleLog.txt", string.Format("Initializing schedule ID {0}", objTask.Id));

                        try
                        {
                            if (objTask.Module == (int)Module.BankFeedImports && !(bLocalBankFeedMarkExportNotInCompleteStatus))
                            {
                                // Sets iStatus to -1 on the latest header of each iSyncId when
                                // that header has status 2 or 6. Any error from this update is
                                // ignored, so the task still loads.
                                strSql = @"update tCore_ExportSyncLogHeader  set iStatus=-1 
                                    where iStatus in (2,6) and  iExportSyncLogHeaderId in 
                                    (Select MAX(iExportSyncLogHeaderId) iExportSyncLogHeaderId from tCore_ExportSyncLogHeader group  by iSyncId)";
                                objDb.ExecuteNonQuery(CommandType.Text, strSql);
                                bLocalBankFeedMarkExportNotInCompleteStatus = true;
                            }
                        }
                        catch
                        {
                        }

					}
					objDR.Close();
				}
				catch (Exception ex)
				{
                    strSql = ex.Message;
				}
				finally
				{
					// Closes the reader when an exception left it open, so the next company starts
					// with no open reader.
					if (objDR != null && !objDR.IsClosed)
					{
						objDR.Close();
					}
				}
			}
			return schedules.ToArray();
		}
	}
}
