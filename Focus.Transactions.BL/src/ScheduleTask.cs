/*
 * Runs one in-process scheduler over a shared task list, where each task calls either a WCF
 * service method or a method in an assembly. Tasks come in through Add or SetTasks. They leave
 * through EndTask, DeactivateSchedule or by reaching their run limit, and Add and the keyed
 * removals also write to the schedule store. UpdateTimer asks the scheduler data object for the
 * next due task and its delay, stores that task's module, id and company as the current key, and
 * arms the timer. On each tick the handler finds the task by that key, invokes it, counts the run
 * and calls UpdateTimer again.
 */
using System;
using System.Collections.Generic;

using System.Timers;
using Focus.Common.DataStructs;
using Focus.Common.BL;
namespace Focus.Transactions.BL
{
    public class ScheduleTask
    {
        #region Memebr Variables

        /// <summary>
        /// Shared by all instances. Elapsed runs on a thread-pool thread, which is why each handler
        /// body takes the lock.
        /// </summary>
        private static Timer m_TaskTimer = new Timer();
        private static List<Task> m_arrTask = new List<Task>();
        /// <summary>
        /// Guards the task list and the current key. Monitor locks are re-entrant, so the Elapsed
        /// handler can call UpdateTimer while it already holds this lock.
        /// </summary>
        private static readonly object m_objLock = new object();
        private static Focus.Common.DataStructs.Scheduler m_objScheduler;
        /// <summary>
        /// Together with the next two fields, this is the key of the task the timer is armed for.
        /// UpdateTimer writes it and GetCurrentTask reads it, and unlike the timer and list it is
        /// per instance.
        /// </summary>
        private int m_iUniqueId;
        private int m_iModuleId;
        private int m_iCompId;

        private static bool m_bDeleteInNextReccurence = false;


        #endregion

        #region Member Functions

        /// <summary>
        /// Appends without the duplicate check that Add makes and saves nothing to the store.
        /// UpdateTimer runs after the lock is released.
        /// </summary>
        public void SetTasks(Task[] arrTasks)
        {
            lock (m_objLock)
            {
                m_arrTask.AddRange(arrTasks);
            }
            UpdateTimer();
        }

        public Task[] GetAllTask()
        {
            lock (m_objLock)
            {
                return m_arrTask.ToArray();
            }
        }


        /// <summary>
        /// Matches on Id alone and removes only the first match for each requested id. The store is
        /// not touched and the timer is not re-armed, so if the armed task goes, the next tick
        /// finds no match and just reschedules.
        /// </summary>
        public Task[] EndTask(int[] arrTaskId)
        {
            lock (m_objLock)
            {
            int iIndex = 0;
            int iCounter = 0;

            for (iIndex = 0; iIndex < arrTaskId.Length; iIndex++)
            {
                for (iCounter = 0; iCounter < m_arrTask.Count; iCounter++)
                {
                    if (m_arrTask[iCounter].Id == arrTaskId[iIndex])
                    {
                        FConvert.LogFile("ScheduleLog.txt", string.Format("END:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, m_arrTask[iCounter].Method, FConvert.CompanyCodeFromId(m_arrTask[iCounter].CompanyId)));
                        m_arrTask.RemoveAt(iCounter);
                        break;
                    }
                }
            }
            return m_arrTask.ToArray();
            }
        }


        /// <summary>
        /// Removes the first task matching all three keys and deletes its stored schedule. With no
        /// match, neither the list nor the store changes.
        /// </summary>
        public void EndTask(int iModuleId, int iId, int iCompId)
        {
            lock (m_objLock)
            {
            for (int iCounter = 0; iCounter < m_arrTask.Count; iCounter++)
            {
                if (m_arrTask[iCounter].Module == iModuleId &&
                    m_arrTask[iCounter].Id == iId && m_arrTask[iCounter].CompanyId == iCompId)
                {
                    FConvert.LogFile("ScheduleLog.txt", string.Format("END:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, m_arrTask[iCounter].Method, FConvert.CompanyCodeFromId(m_arrTask[iCounter].CompanyId)));
                    m_arrTask.RemoveAt(iCounter);
                    new Focus.Common.BL.Scheduler().DeleteSchedule(iModuleId, iId, iCompId);
                    break;
                }
            }
            }
        }

        /// <summary>
        /// Same three-key lookup as EndTask, but the store deactivates the schedule instead of
        /// deleting it.
        /// </summary>
        public void DeactivateSchedule(int iModuleId, int iId, int iCompId)
        {
            lock (m_objLock)
            {
            for (int iCounter = 0; iCounter < m_arrTask.Count; iCounter++)
            {
                if (m_arrTask[iCounter].Module == iModuleId &&
                    m_arrTask[iCounter].Id == iId && m_arrTask[iCounter].CompanyId == iCompId)
                {
                    FConvert.LogFile("ScheduleLog.txt", string.Format("END:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, m_arrTask[iCounter].Method, FConvert.CompanyCodeFromId(m_arrTask[iCounter].CompanyId)));
                    m_arrTask.RemoveAt(iCounter);
                    new Focus.Common.BL.Scheduler().DeactivateSchedule(iModuleId, iId, iCompId);
                    break;
                }
            }
            }
        }

        /// <summary>
        /// Each instance adds its own handler to the shared timer and replaces m_objScheduler. The
        /// key starts at 0, 0, 0, so the first tick matches only a task with all three equal to 0.
        /// </summary>
        public ScheduleTask()
        {
            m_TaskTimer.Elapsed += new ElapsedEventHandler(tmScheduleTask_Elapsed);
            m_TaskTimer.Start();
            m_objScheduler = new Focus.Common.DataStructs.Scheduler();
        }

        void tmScheduleTask_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (m_objLock)
            {
            try
            {
            int iIndex = -1;
            // iIndex is -1 when the armed key no longer matches a task, for example after EndTask
            // removed it.
            Task objTask = GetCurrentTask(out iIndex);

            if (objTask != null)
            {
                if (!m_bDeleteInNextReccurence)
                {
                    // The branch depends on whether AssemblyName is empty, not on Type. This WCF
                    // path leaves LastFired unchanged.
                    if (string.IsNullOrEmpty(objTask.AssemblyName))
                    {
                        m_objScheduler.DynamicProxyFunctionInvoke(objTask.URL, objTask.ServiceContract,
                                                                        objTask.Method, objTask.Params);
                    }
                    else
                    {
                        if (iIndex > -1 && iIndex < m_arrTask.Count)
                        {
                            // LastFired is stamped and stored before the call, so it records the
                            // start of the run even if the call throws.
                            m_arrTask[iIndex].LastFired = new FDateTime().NowFDateTime(CalendarType.Gregorian);
                        }
                        new Focus.Common.BL.Scheduler().UpdateLastFired(m_arrTask[iIndex].Module, m_arrTask[iIndex].Id,
                                                                    m_arrTask[iIndex].LastFired.Value, true, m_arrTask[iIndex].CompanyId);
                        // The timer stays stopped during the assembly call and is given a 90000 ms
                        // fallback. UpdateTimer replaces it only with a positive delay, so a
                        // non-positive delay leaves the next tick 1.5 minutes away.
                        m_TaskTimer.Stop();
                        m_TaskTimer.Interval = 90000;  //1.5 Min.

                        m_objScheduler.DynamicDllFunctionInvoke(m_arrTask[iIndex].AssemblyName, m_arrTask[iIndex].Method,
                                                                    m_arrTask[iIndex].Params);
                        m_TaskTimer.Start();

                    }
                }

                if (iIndex > -1 && iIndex < m_arrTask.Count)
                {
                    FConvert.LogFile("ScheduleLog.txt", string.Format("CALL:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, objTask.Method, FConvert.CompanyCodeFromId(objTask.CompanyId)));
                }

                bool bRemoveSchedule = false;
                // End type 0 limits the number of runs. With RecurrenceEndValue 3 and a count of
                // 2, the count becomes 3, 3 <= 3 holds, and the task is dropped. The store hears
                // only about the removal, through UpdateLastFired with false.
                if (objTask.RecurrenceType.RecurrenceEndType == 0)
                {
                    objTask.ReccurenceCount += 1;
                    if (objTask.RecurrenceType.RecurrenceEndValue <= objTask.ReccurenceCount)
                    {
                        FConvert.LogFile("ScheduleLog.txt", string.Format("END:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, objTask.Method, FConvert.CompanyCodeFromId(objTask.CompanyId)));
                        m_arrTask.Remove(objTask);
                        bRemoveSchedule = true;
                    }
                }
                else if(objTask.RecurrenceType.RecurrenceEndType == 1 && m_bDeleteInNextReccurence)
                {
                    FConvert.LogFile("ScheduleLog.txt", string.Format("END:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, objTask.Method, FConvert.CompanyCodeFromId(objTask.CompanyId)));
                    m_arrTask.Remove(objTask);
                    m_bDeleteInNextReccurence = false;
                    bRemoveSchedule = true;
                }

                if(bRemoveSchedule)
                    new Focus.Common.BL.Scheduler().UpdateLastFired(objTask.Module, objTask.Id, objTask.LastFired.Value
                        , false, objTask.CompanyId);
            }

            }
            finally
            {
            // Runs even when the invocation throws, so the next due task still gets scheduled. In
            // that case the run count is not advanced.
            UpdateTimer();
            }
            }
           
          
        }

        /// <summary>
        /// Stops the timer first. If GetTimeDuration returns null, the timer stays stopped until
        /// Add or SetTasks calls this again.
        /// </summary>
        public void UpdateTimer()
        {
            lock (m_objLock)
            {
            object[] arrData = null;
            Task objTask = null;
            int iIndex = -1;

            m_TaskTimer.Stop();
            arrData = m_objScheduler.GetTimeDuration(new FDateTime().NowFDateTime(CalendarType.Gregorian), m_arrTask.ToArray());
            if (arrData != null)
            {
                m_iUniqueId = (int)arrData[1];
                m_iModuleId = (int)arrData[0];
                m_iCompId = (int)arrData[4];

                // Timer.Interval rejects zero and negative values, so such a delay keeps the
                // interval that was set last.
                if (System.Convert.ToDouble(arrData[2]) > 0)
                    m_TaskTimer.Interval = System.Convert.ToDouble(arrData[2]);

                objTask = GetCurrentTask(out iIndex);
                if (objTask != null)
                {
                    TimeSpanType eEndType = (TimeSpanType)objTask.RecurrenceType.RecurrenceEndType;

                }
                // The interval is in milliseconds, so dividing by 60000 logs minutes: 90000 gives
                // 1.5.
                FConvert.LogFile("ScheduleLog.txt", string.Format("Next :\t{0}\t After {1} Id: {2}\t{3}",
                                System.DateTime.Now, m_TaskTimer.Interval / 60000, objTask.Id, FConvert.CompanyCodeFromId(objTask.CompanyId)));

                m_TaskTimer.Start();
            }
            }
        }

        /// <summary>
        /// WCF form. A new key is created and saved. An existing key only gets its recurrence and
        /// LastFired replaced in memory, with nothing saved or logged.
        /// </summary>
        public void Add(int iModule, int iId, string strURL, string strServiceContrat, string strMethodName,
            object[] arrParams, Focus.Common.DataStructs.TaskSchedule objRecurrence, int iCompanyId,
            FDateTime dtLastFired,int iNoOfRecurrence)
        {
            lock (m_objLock)
            {
            int iIndex = IsTaskAlreadyAdded(iId, iModule, iCompanyId);

            if (iIndex == -1)
            {
                SetCurrentTask(strURL, iModule, iId, strServiceContrat, strMethodName,
                    arrParams, objRecurrence, iCompanyId,dtLastFired,iNoOfRecurrence);
            }
            
            if(iIndex > -1 && iIndex < m_arrTask.Count)
            {
                m_arrTask[iIndex].RecurrenceType = objRecurrence;
                m_arrTask[iIndex].LastFired = dtLastFired;
            }
            }
            
            UpdateTimer();

          
        }

        /// <summary>
        /// Assembly form. For an existing key it replaces the recurrence, resets NextFire to a zero
        /// date and saves. LastFired and the parameters are left as they were.
        /// </summary>
        public void Add(int iModule, int iId, string strAssemblyName, string strMethodName,
            object[] arrParams, Focus.Common.DataStructs.TaskSchedule objRecurrence, int iCompanyId,
            FDateTime dtLastFired, int iNoOfRecurrence)
        {
            lock (m_objLock)
            {
            int iIndex = IsTaskAlreadyAdded(iId, iModule, iCompanyId);

            if (iIndex == -1)
            {
                FConvert.LogFile("ScheduleLog.txt", string.Format("ADD:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, strMethodName, FConvert.CompanyCodeFromId(iCompanyId)));
                SetCurrentTask(null, iModule, iId, strAssemblyName, strMethodName,
                    arrParams, objRecurrence, iCompanyId, dtLastFired, iNoOfRecurrence);
            }
            else
            {
                FConvert.LogFile("ScheduleLog.txt", string.Format("EDIT:\t{0}\t{1}\t{2}",
                                            System.DateTime.Now, strMethodName, FConvert.CompanyCodeFromId(iCompanyId)));
            }
            
            if (iIndex > -1 && iIndex < m_arrTask.Count)
            {
                m_arrTask[iIndex].RecurrenceType = objRecurrence;
                
                Focus.Common.BL.Scheduler objScheduler = new Focus.Common.BL.Scheduler();
                m_arrTask[iIndex].NextFire = new Focus.Common.DataStructs.FDateTime(0,CalendarType.Gregorian);
                objScheduler.SaveSchedule(m_arrTask[iIndex]); 
            }
            }

            UpdateTimer();
          
        }

        /// <summary>
        /// The caller must hold m_objLock. A null URL selects the assembly form, where
        /// strCallingName is the assembly name, and otherwise it is the service contract. Negative
        /// counts are clamped: -2 becomes 0.
        /// </summary>
        private void SetCurrentTask(string strURL, int iModule, int iId, string strCallingName,
            string strMethodName, object[] arrParams, Focus.Common.DataStructs.TaskSchedule objRecurrence, int iCompanyId,
            FDateTime dtLastFired,int iNoOfRecurrence)
        {
            Task objTask = new Task();

            if (strURL != null)
            {
                objTask.Type = AddressType.WCF;
                objTask.URL = strURL;
                objTask.ServiceContract = strCallingName;
            }
            else
            {
                objTask.Type = AddressType.ASSEMBLY;
                objTask.AssemblyName = strCallingName;

            }
            objTask.Module = iModule;
            objTask.Id = iId;
            objTask.CompanyId = iCompanyId;
            objTask.LastFired = dtLastFired;
            objTask.Method = strMethodName;
            objTask.Params = arrParams;
            objTask.RecurrenceType = objRecurrence;
            objTask.ReccurenceCount = iNoOfRecurrence> 0 ? iNoOfRecurrence: 0;
            objTask.NextFire = new Focus.Common.DataStructs.FDateTime(0,CalendarType.Gregorian);
            m_arrTask.Add(objTask);
            new Focus.Common.BL.Scheduler().SaveSchedule(objTask);

        }

        /// <summary>
        /// Linear search for the key UpdateTimer stored last. Returns null with iIndex -1 on no
        /// match, and the caller must hold m_objLock.
        /// </summary>
        private Task GetCurrentTask(out int iIndex)
        {
            int iCounter = 0;
                iIndex = -1;
            Task objTask = null;
            if (m_arrTask != null)
            {
                for (iCounter = 0; iCounter < m_arrTask.Count; iCounter++)
                {
                    if (m_arrTask[iCounter].Id == m_iUniqueId && m_arrTask[iCounter].Module == m_iModuleId
                        && m_arrTask[iCounter].CompanyId == m_iCompId)
                    {
                        objTask = m_arrTask[iCounter];
                        iIndex = iCounter;
                        break;
                    }
                }
            }

            return objTask;
        }

        #endregion


        /// <summary>
        /// Returns the first index matching id, module and company, or -1. Both callers hold
        /// m_objLock.
        /// </summary>
        private int  IsTaskAlreadyAdded(int iId, int iModule, int iCompId)
        {
            int iIndex = 0;

            if (m_arrTask != null)
            {
                for (iIndex = 0; iIndex < m_arrTask.Count; iIndex++)
                {
                    if (m_arrTask[iIndex].Id == iId && m_arrTask[iIndex].Module == iModule
                        && m_arrTask[iIndex].CompanyId == iCompId)
                    {
                        return iIndex;
                    }
                }
            }
           
            
            return -1;
        }


    }
}
