/*
 * Moves binary documents between SQL Server tables and a MongoDB GridFS bucket named "Focus8", and
 * checks, configures, dumps and restores the MongoDB server. Mongo settings come from the top row
 * of cCore_Instances in the database returned by DatabaseWrapper.GetDatabase(-2, -1, false).
 * GetMongoConnection uses the server name from those settings to open a Mongo database named after
 * the company code, with its last character replaced by "0", and keeps it in mgoDatabase, which
 * the save, get and delete methods need. The migration method uploads each non-empty varbinary
 * value of fields with data type 7 or 10, turns each such column into varchar, and writes the
 * GridFS ids back, all in one SQL transaction. Backup runs mongodump and zips its output; restore
 * unzips an archive and runs mongorestore with --drop.
 */
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.DataManagement.DataStructs;
using Focus.DatabaseFactory;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.ServiceModel.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Management;
using System.ServiceProcess;
using System.IO.Compression;
using System.Data.Common;


namespace Focus.Common.BL
{
    public class FMongoDb
    {

        /// <summary>
        /// Read once per instance; it gates the progress log lines, while error lines in the
        /// migration and in the Mongo helpers are written whether or not it is set.
        /// </summary>
        bool bWriteLog = FConvert.ContainsLog();
        private DbTransaction m_Trans;
        private DbConnection m_dbCon;
        /// <summary>
        /// Shared by every SQL step and repointed as calls go: GetMongoServerName,
        /// UpdateMongoDbParameters and IsCheckMongoConfigExist set it to the instance database
        /// (-2), and the migration sets it to the company database.
        /// </summary>
        private Database m_db;
        string connectionString = "mongodb://localhost";
        /// <summary>
        /// Filled by every constructor path; the service checks, backup and restore read the server
        /// name, credentials and tool folder from it.
        /// </summary>
        private MongoConn m_MongoConn;
        /// <summary>
        /// Stays null until GetMongoConnection succeeds; the default constructor never sets it, so
        /// a caller who uses that constructor must call GetMongoConnection before saving, reading
        /// or deleting documents.
        /// </summary>
        IMongoDatabase mgoDatabase;
        string _host = "localhost";
        const string _fileDateExtFormatStr = "ddMMyy_HHmmss";
        string _mongodumpFileName = "mongodump.exe";
        string _mongorestoreFileName = "mongorestore.exe";
        Process _backupProcess;
        Process _restoreProcess;

        #region constructors
        /// <summary>
        /// Loads the server settings only and points m_db at the instance database; no Mongo
        /// database is opened.
        /// </summary>
        public FMongoDb()
        {
            m_MongoConn = GetMongoServerName(); 

        }
        /// <summary>
        /// Any connection error is dropped, so a failure shows up later only as a null mgoDatabase.
        /// </summary>
        public FMongoDb(string CompanyCode)
        {
            string sErrorMessage = string.Empty;
            GetMongoConnection(CompanyCode, ref sErrorMessage);         

        }
        /// <summary>
        /// sErrorMsg is written only on failure, so the caller should pass it in empty and test its
        /// length afterwards.
        /// </summary>
        public FMongoDb(string CompanyCode, ref string sErrorMsg)
        {
            GetMongoConnection(CompanyCode, ref sErrorMsg);
        }

        #endregion

        /// <summary>
        /// Runs on whatever database m_db points at when called, without a transaction, and returns
        /// one id for each row of tCore_Company_Details in row order, duplicates included.
        /// </summary>
        public int[] GetAllYearIds()
        {
            IDataReader dr = null;
            List<int> iIds = new List<int>();
            string strQuery = string.Format("select iYearId from dbo.tCore_Company_Details");
            dr = m_db.ExecuteReader(CommandType.Text, strQuery);
            while (dr.Read())
            {
                iIds.Add(Convert.ToInt32(dr["iYearId"]));
            }
            return iIds.ToArray();
        }

        /// <summary>
        /// Converts every image or document column of every year from inline bytes to GridFS
        /// references. The order is fixed: first collect the fields, then for each field upload all
        /// of its values, then null and retype the column, then write the ids back. Error gets the
        /// message of any failure that is not handled per field.
        /// </summary>
        public void ImageDocsMigratingToMongoDb(int iCompanyId, ref string Error)
        {
            if (bWriteLog)
                FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Migration starting in Transaction at {0}", DateTime.Now.ToLongTimeString()));
            String UpdateQry = "";
            DbCommand cmd = null;
            // GetMongoConnection repoints m_db at the instance database, so the company database
            // has to be assigned after it, as it is on the next lines.
            GetMongoConnection(FConvert.CompanyCodeFromId(iCompanyId), ref Error);
            // Any text already in Error stops the migration here, so callers must pass an empty
            // string.
            if (Error.Length > 0) { return; }
            m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            using (DbConnection con = m_dbCon = m_db.CreateConnection())
            {
                
                List<ExportFieldInfo> Data = new List<ExportFieldInfo>();
                try
                {
                    string Qry = string.Empty;
                    m_Trans = null;
                    m_dbCon.Open();
                    // One transaction covers all fields of all years, so a rollback undoes every
                    // column change made in this run.
                    m_Trans = m_dbCon.BeginTransaction(IsolationLevel.ReadUncommitted);
               
                    // GetAllYearIds is not given m_Trans; it reads the year list outside the
                    // transaction.
                    int[] iYearIds = GetAllYearIds();
                    for (int yearCount = 0; yearCount < iYearIds.Length;yearCount++)
                    {
                        // Builds the table name from the header flag and voucher type; for year 5,
                        // voucher type 2048 and bHeader 1 it gives "tCore_Docs20485_5"? no:
                        // "tCore_Docs2048_5", and with bHeader 0 it gives "tCore_Data2048_5".
                        Qry = string.Format(@"select VF.sFieldName,'tCore_'+case VF.bHeader when 1 then 'Docs' else 'Data' end+cast(VF.iVoucherType as varchar(20))+'_{0}' as TableName,v.sName VoucherName,VF.bHeader from cCore_VoucherFields_{1} VF
                        join cCore_Fields on cCore_Fields.iFieldId = VF.iUniqueId 
                        join cCore_Vouchers_{2} V on V.iVoucherType = VF.iVoucherType 
                        where cCore_Fields.iDataTypeId in (7,10)",iYearIds[yearCount],iYearIds[yearCount],iYearIds[yearCount]);
                        IDataReader dr = m_db.ExecuteReader(m_Trans, CommandType.Text, Qry);
                        while (dr.Read())
                        {
                            Data.Add(new ExportFieldInfo()
                            {
                                FieldName = Convert.ToString(dr["sFieldName"]),
                                TableName = Convert.ToString(dr["TableName"]),
                                MasterName = Convert.ToString(dr["VoucherName"]),
                                TableType = Convert.ToBoolean(dr["bHeader"])
                            }
                            );
                        }
                        dr.Close();

                    }
                    if (bWriteLog)
                        FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Transactions : {0} Images found at {1}", Data.Count, DateTime.Now.ToLongTimeString()));
                    for (int i = 0; i < Data.Count; i++)
                    {
                        if (bWriteLog)
                            FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Transactions : {0}  ,FieldName:{1} ,Table Name:{2}  transfer start at {3}", Data[i].MasterName, Data[i].FieldName, Data[i].TableName, DateTime.Now.ToLongTimeString()));
                        // A failure on one field is logged and the loop moves on to the next
                        // field, unless its column was already being cleared; then the whole
                        // transaction is rolled back.
                        bool bColumnCleared = false;
                        // The inner handler decides whether this field's failure only skips the
                        // field or aborts the whole run.
                        try
                        {
                            //varbinary type
                            Qry = string.Format(@"if exists( SELECT table_name
                                                FROM information_schema.columns where data_type = 'varbinary' and column_name='{0}' 
                                                and table_name='{1}') 
                                                begin
                                                    select 0
                                                end
                                                else
                                                    select 1", Data[i].FieldName, Data[i].TableName);
                            // The scalar is 0 only while the column is still varbinary, so a field
                            // whose column was already converted, for example by an earlier run,
                            // is skipped.
                            if (Convert.ToInt32(m_db.ExecuteScalar(m_Trans, CommandType.Text, Qry)) == 0)
                            {
                                List<MasterDocumentData> MstData = new List<MasterDocumentData>();
                                string FileName = Data[i].FieldName + "File";
                                // Header tables are keyed by iHeaderId and body tables by iBodyId;
                                // the same name is used in the update statements later.
                                string MasterIdColName = Data[i].TableType == true ? "iHeaderId" : "iBodyId";
                                string sSelectQuery = string.Empty;
                                // Only header tables are read for the companion "<field>File"
                                // column that supplies a file name; body rows get an empty file
                                // name.
                                if (Data[i].TableType == true)
                                {
                                    // isnull(...,0x)<>0x leaves out both null and zero-length
                                    // values, so only rows with actual bytes are uploaded.
                                    sSelectQuery = string.Format(@"select {0},isnull({1},0x) Data,isnull({2},'') as FileName from {3} where isnull({4},0x)<>0x", MasterIdColName, Data[i].FieldName, FileName, Data[i].TableName, Data[i].FieldName);
                                }
                                else
                                {
                                    sSelectQuery = string.Format(@"select {0},isnull({1},0x) Data from {2} where isnull({3},0x)<>0x", MasterIdColName, Data[i].FieldName, Data[i].TableName, Data[i].FieldName);
                                }
                                IDataReader dr2 = m_db.ExecuteReader(m_Trans, CommandType.Text, sSelectQuery);
                                while (dr2.Read())
                                {
                                    MasterDocumentData data = new MasterDocumentData();
                                    data.MasterId = Convert.ToInt32(dr2[0]);
                                    data.FileName = Data[i].TableType == true ? Convert.ToString(dr2["FileName"]) : "";
                                    data.imageData = dr2["Data"] as byte[];
                                    data.FieldName = Data[i].FieldName;
                                    data.TableName = Data[i].TableName;
                                    data.MasterIdColName = MasterIdColName;
                                    MstData.Add(data);
                                }
                                dr2.Close();
                                if (bWriteLog)
                                    FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("{0} data found in {1} for replace at {2}", MstData.Count, Data[i].MasterName, DateTime.Now.ToLongTimeString()));
                                for (int f = 0; f < MstData.Count; f++)
                                {
                                    // The GridFS file name records where the bytes came from, for
                                    // example "TableName=tCore_Docs2048_5; FieldName=Photo;
                                    // FileName=a.png;RecordId=12".
                                    string ObjectName = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
                                        "TableName=", MstData[f].TableName, "; FieldName=", MstData[f].FieldName, "; FileName=", MstData[f].FileName, ";RecordId=", MstData[f].MasterId);
                                    // Every row is uploaded before any SQL change; an empty id
                                    // means the upload failed, and the throw reaches the inner
                                    // handler while bColumnCleared is still false, so this field
                                    // is logged and skipped with its column untouched.
                                    string uniqueId = SaveDocToMongo(MstData[f].imageData, ObjectName);
                                    if (uniqueId.Length == 0)
                                        throw new Exception(string.Format("Upload to Mongo failed for {0}", ObjectName));
                                    MstData[f].UniqueId = uniqueId;
                                }
                                if (bWriteLog)
                                    FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("the alter query ececution started 'alter table {0} alter column {1} varchar(50)' at {2}", Data[i].TableName, Data[i].FieldName, DateTime.Now.ToLongTimeString()));
                                // The varbinary check is repeated inside the same batch, then the
                                // whole column is set to null, because varbinary values cannot
                                // stay in place when the column type changes to varchar(200),
                                // which holds the 24-character hex ObjectId strings.
                                Qry = string.Format(@"if exists( SELECT table_name FROM information_schema.columns where data_type = 'varbinary' and column_name='{0}' and table_name='{1}')
                                    begin
                                    update {2} set {3}=null
                                    alter table {4} alter column {5} varchar(200)
                                    end",Data[i].FieldName,Data[i].TableName,Data[i].TableName,Data[i].FieldName,Data[i].TableName,Data[i].FieldName);
                                // Set before the statement runs, so a failure in the alter or in
                                // the later updates is rethrown and rolls back the whole
                                // transaction instead of leaving a column half converted.
                                bColumnCleared = true;
                                cmd = m_db.GetSqlStringCommand(Qry);
                                // A timeout of 0 lets the alter and the bulk update run as long as
                                // they need on large tables.
                                cmd.CommandTimeout = 0;
                                m_db.ExecuteNonQuery(cmd, m_Trans);
                                if (bWriteLog)
                                    FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("the Updating with uniqueid started ' table {0} alter column {1} varchar(50)' at {2}", Data[i].TableName, Data[i].FieldName, DateTime.Now.ToLongTimeString()));
                                UpdateQry = "";
                                // Builds one batch with an update statement for each uploaded row,
                                // each keyed by that row's id column and value, and runs it as a
                                // single command.
                                for (int f = 0; f < MstData.Count; f++)
                                {
                                    UpdateQry += string.Format(@"update {0} set {1}='{2}' where {3}={4}", MstData[f].TableName, MstData[f].FieldName, MstData[f].UniqueId, MstData[f].MasterIdColName, MstData[f].MasterId);
                                }
                                if (bWriteLog)
                                    FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Update Query start '{0}' at {1}", UpdateQry, DateTime.Now.ToLongTimeString()));
                                // The batch is empty when no row had bytes; the column has still
                                // been converted to varchar by then.
                                if (!string.IsNullOrEmpty(UpdateQry))
                                {
                                    cmd = m_db.GetSqlStringCommand(UpdateQry);
                                    cmd.CommandTimeout = 0;
                                    m_db.ExecuteNonQuery(cmd, m_Trans);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Written whether or not bWriteLog is set.
                            FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Master:{0}  ,FieldName:{1} ,Table Name:{2}  transfer end with error '{4}' at {3}", Data[i].MasterName, Data[i].FieldName, Data[i].TableName, DateTime.Now.ToLongTimeString(),ex.Message));
                            if (bColumnCleared)
                                throw;
                        }
                        if (bWriteLog)
                            FConvert.LogFile("ImageDocsMigratingToMongo.txt", string.Format("Master:{0}  ,FieldName:{1} ,Table Name:{2}  transfer end at {3}", Data[i].MasterName, Data[i].FieldName, Data[i].TableName, DateTime.Now.ToLongTimeString()));
                    }
                    // Commits only after every field has been handled. GridFS uploads are not part
                    // of the SQL transaction, so a rollback does not remove files already stored
                    // in the bucket.
                    m_Trans.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back only if a transaction was begun and still has a live connection;
                    // the message then goes back to the caller through Error.
                    if (m_Trans != null && m_Trans.Connection != null)
                        m_Trans.Rollback();
                    Error = ex.Message;
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Without iObjectId, stores the bytes as a new file and returns the generated ObjectId as
        /// a 24-character hex string. With iObjectId, deletes that file and uploads the new bytes
        /// under the same id, so stored references stay valid. The driver's Delete throws when no
        /// file has that id, so a replacement needs an existing file. Any exception, including a
        /// malformed id or a null mgoDatabase, is logged and returns "", which callers treat as
        /// failure.
        /// </summary>
        public string SaveDocToMongo(byte[] arrDoc, string sFileName, string iObjectId = "")
        {
            string _ImageId;
            try
            {
                GridFSBucket bucket = new GridFSBucket(mgoDatabase, new GridFSBucketOptions
                {
                    BucketName = "Focus8"
                });
                var options = new GridFSUploadOptions
                {
                    Metadata = new BsonDocument("filename", sFileName)


                };
                if (string.IsNullOrEmpty(iObjectId))
                    _ImageId = Convert.ToString(bucket.UploadFromBytes(sFileName, arrDoc, options));
                else
                {
                    ObjectId _id = new ObjectId(iObjectId);
                    bucket.Delete(_id);
                    bucket.UploadFromBytes(_id, sFileName, arrDoc, options);
                    _ImageId = iObjectId;
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("MongoDBlog.txt", string.Format("Error While SaveDocToMongo at {1} {0}", ex.Message, DateTime.Now.ToLongTimeString()));
                _ImageId = "";
            }
            return _ImageId;
        }

        /// <summary>
        /// Returns the stored bytes, or null after logging when anything fails: an id that is not
        /// 24 hex characters, an id that is not in the bucket, or no open database. The
        /// null-database check only writes a log line; execution goes on and the failure that
        /// follows is caught here.
        /// </summary>
        public byte[] GetDocFromMongo(string iObjectId)
        {
            try
            {
                if (mgoDatabase == null)
                    FConvert.LogFile("MongoDBlog.txt", string.Format("DB conn is null"));
                GridFSBucket bucket = new GridFSBucket(mgoDatabase, new GridFSBucketOptions
                {
                    BucketName = "Focus8"
                });
                ObjectId _id = new ObjectId(iObjectId);
                return bucket.DownloadAsBytes(_id);


            }
            catch (Exception ex)
            {
                FConvert.LogFile("MongoDBlog.txt", string.Format("Error While GetDocFromMongo at {1} {0}", ex.Message, DateTime.Now.ToLongTimeString()));
                return null;
            }
        }
        /// <summary>
        /// Failures, including an id that is not in the bucket, are logged and swallowed, so the
        /// caller cannot tell whether anything was deleted.
        /// </summary>
        public void DeleteDocFromMongo(string iObjectId)
        {
            try
            {
                GridFSBucket bucket = new GridFSBucket(mgoDatabase, new GridFSBucketOptions
                {
                    BucketName = "Focus8"
                });
                ObjectId _id = new ObjectId(iObjectId);
                bucket.Delete(_id);

            }
            catch (Exception ex)
            {
                FConvert.LogFile("MongoDBlog.txt", string.Format("Error While Deleting at {1} {0}", ex.Message, DateTime.Now.ToLongTimeString()));
            }
        }

        bool IsLocalIpAddress(string host)
        {
            try
            {
                // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // test if any host IP equals to any local IP or to localhost
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// For a local server, searches this machine's service list for "MongoDB". Otherwise it
        /// queries Win32_Service over WMI at \\server\root\cimv2 with the stored user name and
        /// password. There is no handler here, so connection or access errors reach the caller.
        /// </summary>
        public bool IsServiceExists(MongoConn objMongoConn)
        {
            String ServiceName = "MongoDB";
            if (IsLocalIpAddress(m_MongoConn.ServerName))
            {
                return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals(ServiceName));
            }
            //check for remote system
            var Connoptions = new ConnectionOptions();
            Connoptions.Username = m_MongoConn.DomainUserName;
            Connoptions.Password = m_MongoConn.Password;
            var scope = new ManagementScope(string.Format(@"\\{0}\root\cimv2", m_MongoConn.ServerName), Connoptions);
            scope.Connect();
            ManagementPath path = new ManagementPath("Win32_Service");
            ManagementClass retrieveClass = new ManagementClass(scope, path, null);
            if (retrieveClass.GetInstances().OfType<ManagementObject>().ToList().Where(s => s.GetPropertyValue("Name").ToString() == ServiceName).Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the service is found and running. For a local server the service
        /// is "MongoDB". For a remote one the name is built from the port, so port 27017 gives
        /// "mdb27017". Any exception, including a local service that is not installed, returns
        /// false.
        /// </summary>
        public bool IsServiceRunning(MongoConn objMongoConn)
        {
            try
            {

                //check for local System since user name and password not required
                if (IsLocalIpAddress(objMongoConn.ServerName))
                {
                    System.ServiceProcess.ServiceController serv = new System.ServiceProcess.ServiceController();
                    serv.ServiceName = "MongoDB";
                    if (serv.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        return true;
                    }

                    return false;
                }

                String ServiceName = "mdb" + objMongoConn.PortNo;

                //check for remote system
                var Connoptions = new ConnectionOptions();
                Connoptions.Username = objMongoConn.DomainUserName;
                Connoptions.Password = objMongoConn.Password;
                var scope = new ManagementScope(string.Format(@"\\{0}\root\cimv2", objMongoConn.ServerName), Connoptions);
                scope.Connect();
                ManagementPath path = new ManagementPath("Win32_Service");
                ManagementClass retrieveClass = new ManagementClass(scope, path, null);
                var objects = retrieveClass.GetInstances().OfType<ManagementObject>().ToList();
                if (objects.Where(s => s.GetPropertyValue("Name").ToString() == ServiceName).Count() > 0)
                {
                    // The WMI State value is lowercased before it is compared, so "Running"
                    // matches.
                    if (objects.Where(s => s.GetPropertyValue("Name").ToString() == ServiceName).First().GetPropertyValue("State").ToString().ToLower().Equals("running"))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return false;


        }
        /// <summary>
        /// Derives the Mongo database name by replacing the code's last character with "0", so
        /// "ABC1" gives "ABC0"; an empty code throws and is reported as an error. The driver
        /// connects lazily, so success here does not prove the server is reachable; that shows only
        /// on the first GridFS call.
        /// </summary>
        public void GetMongoConnection(string sCompanyCode, ref string sErrorMessage)
        {
            try
            {

                string DBName = sCompanyCode.Substring(0, sCompanyCode.Length - 1) + "0";
                m_MongoConn = GetMongoServerName();
                // An empty configured server name falls back to localhost.
                connectionString = string.Format("mongodb://{0}", m_MongoConn.ServerName == string.Empty ? "localhost" : m_MongoConn.ServerName);
                var mdbClient = new MongoClient(connectionString);
                FConvert.LogFile("MongoDBlog.txt", "mdbClient=" + mdbClient.ToString());
                mgoDatabase = mdbClient.GetDatabase(DBName);
                if (mgoDatabase == null)
                    FConvert.LogFile("MongoDBlog.txt", "GetMongoConnection() Db null");

            }
            catch (Exception ex)
            {
                FConvert.LogFile("MongoDBlog.txt", "MongoDb not found,install MongoDb and try again Error Message: " + ex.Message);
                sErrorMessage = ex.Message + Environment.NewLine + "MongoDb not found,install MongoDb and try again";

            }

        }
        /// <summary>
        /// Also repoints m_db at the instance database as a side effect. When cCore_Instances has
        /// no sMongoDBServer column, the query returns fixed defaults: localhost, port 27017 and
        /// empty credentials and path. If the table has no rows, a MongoConn with default property
        /// values is returned. Every call logs the server, port and user name.
        /// </summary>
        private MongoConn GetMongoServerName()
        {
            m_db = DatabaseWrapper.GetDatabase(-2, -1, false);
            string strQuery = string.Format(@"if exists( SELECT table_name
            FROM information_schema.columns where data_type = 'varchar' and column_name='sMongoDBServer' 
            and table_name='cCore_Instances') 
            begin
	            select top 1 isnull(sMongoDBServer,'localhost')sMongoDBServer,isnull(sPortNo,'27017')sPortNo,isnull(sMongoUserName,'')sMongoUserName,isnull(sMongoPassword,'')sMongoPassword,sMongoDBPath from cCore_Instances
	            --join  cCore_Instances on cCore_Instances.iInstanceId=mCore_Company.iInstanceId 
	            --join tCore_Company_Details on tCore_Company_Details.iCompanyId =mCore_Company.iCompanyId 
	            --where tCore_Company_Details.sCompanyCode=''
            end
            else
            select 'localhost' as sMongoDBServer,'27017' as sPortNo,'' as sMongoUserName,'' as sMongoPassword,'' as sMongoDBPath");

            IDataReader dr = m_db.ExecuteReader(CommandType.Text, strQuery);
            MongoConn conn = new MongoConn();
            while (dr.Read())
            {
                conn = new MongoConn()
                {
                    ServerName = Convert.ToString(dr["sMongoDBServer"]),
                    PortNo = Convert.ToString(dr["sPortNo"]),
                    DomainUserName = Convert.ToString(dr["sMongoUserName"]),
                    Password = Convert.ToString(dr["sMongoPassword"]),
                    MongoDbPath = Convert.ToString(dr["sMongoDBPath"])
                };

            }
            dr.Close();
            FConvert.LogFile("MongoDBlog.txt", string.Format("ServerName='{0}',PortNo='{1}',DomainUserName='{2}'", conn.ServerName, conn.PortNo, conn.DomainUserName));
            return conn;

        }

        /// <summary>
        /// Wraps a value in double quotes for a process command line after removing embedded quotes
        /// and trailing backslashes, because a backslash just before the closing quote would escape
        /// it; "C:\Temp\" becomes "\"C:\Temp\"". Null gives a pair of empty quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                return "\"\"";
            return "\"" + value.Replace("\"", "").TrimEnd('\\') + "\"";
        }

        /// <summary>
        /// Dumps the database named by sCompanyCode with mongodump into the temp folder, then zips
        /// the dumped folder and returns the zip path. For code "ABC1" and temp path "C:\Temp\",
        /// mongodump writes C:\Temp\ABC1 and the archive is C:\Temp\ABC1.zip. On any exception,
        /// sError gets the message and sBackupFilePath is set to "".
        /// </summary>
        public void BackupMongoDBInstance(string sCompanyCode, ref string sError, ref string sBackupFilePath)
        {
            try
            {
                GetMongoConnection(sCompanyCode, ref sError);
                if (sError.Length > 0)
                {
                    return;
                }
                // A null path gives null here, which is not equal to 0, so only an empty string
                // stops the backup at this point.
                if (m_MongoConn.MongoDbPath?.Length == 0)
                {
                    sError = "MongoDb Path not found in cCore_Instances table";
                    FConvert.LogFile("MongoDb.log", sError);
                    return;
                }
                string sTempDirPath = Path.GetTempPath();
                _host = GetMongoServerName().ServerName;
                _backupProcess = new Process();
                // GetTempPath ends in a separator, so plain concatenation gives the folder that
                // mongodump creates for the database.
                string tempPath = string.Format(@"{0}{1}", sTempDirPath, sCompanyCode);
                string sDump1 = string.Format(@"--host {0} --db {1} --out {2}", QuoteArgument(m_MongoConn.ServerName), QuoteArgument(sCompanyCode), QuoteArgument(sTempDirPath));
                string command = this.m_MongoConn.MongoDbPath + "\\" + _mongodumpFileName;
                _backupProcess.StartInfo = new ProcessStartInfo(command, sDump1);
                _backupProcess.StartInfo.UseShellExecute = false;
                _backupProcess.Start();
                // The zip step must wait for mongodump to finish, or it would pack a partial or
                // missing folder.
                _backupProcess.WaitForExit();
                _backupProcess.Refresh();
                string ZippedFile = string.Format("{0}.zip", tempPath);
                // ZipFile.CreateFromDirectory throws if the archive already exists, so an earlier
                // backup of the same code is removed first.
                if (File.Exists(ZippedFile))
                    File.Delete(ZippedFile);
                ZipFile.CreateFromDirectory(tempPath, ZippedFile);
                sBackupFilePath = ZippedFile;
                return;
            }
            catch (Exception ex)
            {
                sError = ex.Message;
                sBackupFilePath = "";
                 FConvert.LogFile("MongoDb.log",sError);
                return;
            }
            finally
            {

            }

        }

        /// <summary>
        /// Renames the archive to the target code, extracts it and runs mongorestore into that
        /// database with --drop, which drops each collection before restoring it. Settings come
        /// from m_MongoConn as loaded by the constructor. Errors come back in sError.
        /// </summary>
        public void RestoreMongoDatabase(string RestoreasCode, string sRestorePath, ref string sError)
        {
            if (m_MongoConn.MongoDbPath?.Length == 0)
            {
                sError = "MongoDb Path not found in cCore_Instances table";
                FConvert.LogFile("MongoDb.log", sError);
                return;
            }
            if (!string.IsNullOrEmpty(sRestorePath))
            {
                try
                {
                    // Rejects codes with characters not allowed in file names, or made only of
                    // dots such as "..", because the code becomes part of the archive and folder
                    // names.
                    if (!string.IsNullOrEmpty(RestoreasCode) && (RestoreasCode.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || RestoreasCode.Trim('.').Length == 0))
                    {
                        sError = "Invalid restore company code";
                        FConvert.LogFile("MongoDb.log", sError);
                        return;
                    }
                    // Keeps the folder and replaces the file name with the target code; for
                    // "D:\bk\ABC1.zip" and code "XYZ1" it gives "D:\bk\XYZ1.zip". FileInfo.MoveTo
                    // throws if that file already exists. A missing source file is not moved, and
                    // extraction then fails.
                    string sNewRestorePath = sRestorePath.Substring(0, sRestorePath.LastIndexOf("\\") + 1) + RestoreasCode + ".zip";
                    FileInfo restoreFile = new FileInfo(sRestorePath);
                    if (restoreFile.Exists)
                        restoreFile.MoveTo(sNewRestorePath);
                    sRestorePath = sNewRestorePath;
                    _restoreProcess = new Process();
                    // The archive holds the dump folder's contents without the folder itself, so
                    // the extracted folder holds the collection files that mongorestore reads for
                    // the single database named by --db.
                    string para = decompress(sRestorePath);
                    string Args = string.Format(@"--host {0} --db  {1} --drop {2}", QuoteArgument(m_MongoConn.ServerName), QuoteArgument(RestoreasCode), QuoteArgument(para));
                    string Path = this.m_MongoConn.MongoDbPath + "\\" + _mongorestoreFileName;
                    _restoreProcess.StartInfo = new ProcessStartInfo(Path, Args);
                    _restoreProcess.StartInfo.UseShellExecute = true;
                    _restoreProcess.Start();
                    _restoreProcess.WaitForExit();

                }
                catch (Exception ex)
                {
                    sError = ex.Message;
                    FConvert.LogFile("MongoDb.log", sError);
                }
            }
            else
            {
                sError = "restorepath found Empty";
                return;
            }

        }
        /// <summary>
        /// Saves the given settings into instance row 1 only after the service check passes; an
        /// unreachable or stopped service reports an install message instead. The values are sent
        /// as parameters, with nulls stored as empty strings.
        /// </summary>
        public void UpdateMongoDbParameters(MongoConn mongoConn, ref string strError)
        {
            try
            {
                if (!IsServiceRunning(mongoConn))
                {
                    strError = "Install MongoDb on server and proceed";
                    return;
                }
                int _instanceId = 1;
                m_db = DatabaseWrapper.GetDatabase(-2, -1, false);
                string strQuery = string.Empty;
                strQuery = string.Format(@"update cCore_Instances set sMongoDBServer = @sMongoDBServer, sPortNo = @sPortNo, sMongoUserName = @sMongoUserName, sMongoPassword = @sMongoPassword, sMongoDBPath = @sMongoDBPath where iInstanceId = {0}",
                     _instanceId);
                DbCommand cmd = m_db.GetSqlStringCommand(strQuery);
                m_db.AddInParameter(cmd, "@sMongoDBServer", DbType.String, mongoConn.ServerName ?? string.Empty);
                m_db.AddInParameter(cmd, "@sPortNo", DbType.String, mongoConn.PortNo ?? string.Empty);
                m_db.AddInParameter(cmd, "@sMongoUserName", DbType.String, mongoConn.DomainUserName ?? string.Empty);
                m_db.AddInParameter(cmd, "@sMongoPassword", DbType.String, mongoConn.Password ?? string.Empty);
                m_db.AddInParameter(cmd, "@sMongoDBPath", DbType.String, mongoConn.MongoDbPath ?? string.Empty);
                m_db.ExecuteNonQuery(cmd);

            }
            catch (Exception ex)
            {
                strError = ex.Message;

            }

        }

        /// <summary>
        /// Returns the stored settings of instance row 1 only when its server, port or path is
        /// empty, so the caller can show them for completion. A fully configured row returns null.
        /// On error, strError is set and null is returned.
        /// </summary>
        public MongoConn IsCheckMongoConfigExist(ref string strError)
        {
            MongoConn conn = null;
            try
            {
                int _instanceId = 1;
                m_db = DatabaseWrapper.GetDatabase(-2, -1, false);
                string strQuery = string.Empty;

                strQuery = string.Format(@"select count(*) from cCore_Instances where (isnull(sMongoDBServer,'') = '' or isnull(sPortNo,'') ='' or isnull(sMongoDBPath,'') = '') and iInstanceId = {0}", _instanceId);

                // The count covers a single instance id, so it is 0 or, if ids repeat, a small
                // number that fits a byte.
                if (Convert.ToByte(m_db.ExecuteScalar(CommandType.Text, strQuery)) > 0)
                {
                    strQuery = string.Format(@"select isnull(sMongoDBServer,'')sMongoDBServer,isnull(sPortNo,'')sPortNo,isnull(sMongoUserName,'')sMongoUserName,isnull(sMongoPassword,'')sMongoPassword,isnull(sMongoDBPath,'')sMongoDBPath from cCore_Instances where iInstanceId = {0}", _instanceId);
                    IDataReader dr = m_db.ExecuteReader(CommandType.Text, strQuery);
                    while (dr.Read())
                    {
                        conn = new MongoConn()
                        {
                            ServerName = Convert.ToString(dr["sMongoDBServer"]),
                            PortNo = Convert.ToString(dr["sPortNo"]),
                            MongoDbPath = Convert.ToString(dr["sMongoDBPath"]),
                            DomainUserName = Convert.ToString(dr["sMongoUserName"]),
                            Password = Convert.ToString(dr["sMongoPassword"])
                        };

                    }
                    dr.Close();
                }

                return conn;


            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return conn;

            }
        }
        /// <summary>
        /// The error text from CBackupRestore.CompressFile is discarded, so callers cannot see a
        /// failure.
        /// </summary>
        private void compress(string zipPath, string fileName)
        {
            string sErrMsg = string.Empty;
            CBackupRestore.CompressFile(zipPath, fileName, ref sErrMsg);
        }

        /// <summary>
        /// Writes the decompressed data to the selected path with every ".zip" removed, creating or
        /// overwriting that file, and returns false only when an exception escapes.
        /// </summary>
        bool DeComparess(string strSelectedFile)
        {
            BinaryWriter bWrite = null;
            string sErrMsg = string.Empty;
            try
            {
                FileStream fs = new FileStream(strSelectedFile.Replace(".zip", ""), FileMode.Create, FileAccess.Write);
                bWrite = new BinaryWriter(fs);
                CBackupRestore.DecompressData(strSelectedFile, bWrite, 0, ref sErrMsg);
                bWrite.Close();
                fs.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extracts the archive into a folder named after it without ".zip", so "D:\bk\XYZ1.zip"
        /// extracts to "D:\bk\XYZ1". An existing folder of that name is deleted first, because
        /// ExtractToDirectory throws when a file it extracts already exists.
        /// </summary>
        private string decompress(string filename)
        {
            string DirPath = filename.Replace(".zip", "");
            if (Directory.Exists(DirPath))
                Directory.Delete(DirPath, true);
            System.IO.Compression.ZipFile.ExtractToDirectory(filename, DirPath);
            return DirPath;

        }

    }



}
