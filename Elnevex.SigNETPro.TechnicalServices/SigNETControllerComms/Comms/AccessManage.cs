/*
 * Reads and writes the installation, report request, service report and status tables through one
 * DatabaseManager. Each public method opens the manager, runs its SQL and closes the manager in a
 * finally block. An OleDbException is logged and written to the console, and the method then
 * returns its default or partly built result instead of throwing. checkReportStatus,
 * updateReportUpdate and insertReportServiceData use the manager's transactional calls and commit
 * at the end. The shared _dataReader field and the nested delete call mean one method's finally
 * can close a reader that another method opened.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Elnevex.SigNETPro.TechnicalServices.LogManager;
using Elnevex.SigNETPro.TechnicalServices.XmlParsing;
using Elnevex.SigNETPro.TechnicalServices.DatabaseManager;


namespace Elnevex.SigNETPro.TechnicalServices.SigNETControllerComms.Comms 
{
	/// <summary>
	/// Calls compress and uncompress, which are not declared here and so come from
	/// externCGlobalFun; insertServiceReport and selectReport use them.
	/// </summary>
	public class AccessManage : externCGlobalFun
	{
		/// <summary>
		/// Only readParam assigns this, and only when a row matches. Otherwise it keeps its
		/// previous value, which may be null.
		/// </summary>
		public  tblInstallIDParam installParam;
        Elnevex.SigNETPro.TechnicalServices.DatabaseManager.DatabaseManager _databaseManager;

        /// <summary>
        /// Shared by every method and never reset to null, so each finally closes whatever reader
        /// was last assigned, even one opened by an earlier call.
        /// </summary>
        System.Data.Common.DbDataReader _dataReader;

        public AccessManage()
		{
            _databaseManager = new Elnevex.SigNETPro.TechnicalServices.DatabaseManager.DatabaseManager();

		}
		 /// <summary>
		 /// Takes the first row the provider returns from tblReportRequest and copies its first two
		 /// columns into installID and reqType. It then deletes every request row for that
		 /// installation. It returns installID, which is -1 when the table is empty, when column 0
		 /// is null or when the query fails. reqType is left unchanged when there is no row or its
		 /// column is null. Example: rows (7,2) and (7,3) give installID 7 and reqType 2, and both
		 /// rows are removed.
		 /// </summary>
		 public int checkRequest(ref int installID,ref int reqType)
		{
            installID = -1;
			try
			{
                _databaseManager.Open();
                _dataReader = _databaseManager.ExecuteReader("select * from tblReportRequest");
                if (_dataReader.Read())
                {
                    if (!_dataReader.IsDBNull(0))
                        installID = _dataReader.GetInt32(0);
                    if (!_dataReader.IsDBNull(1))
                        reqType = _dataReader.GetInt32(1);
                    // Runs while the reader is still open. delete closes the shared reader and the
                    // manager in its own finally, and the finally below then closes them again. If
                    // column 0 was null, this runs delete(-1).
                    this.delete(installID);
                }
			}
			catch(OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:checkRequest:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
            return installID;

		}

         /// <summary>
         /// Looks for an installation whose password and ID both match, and returns the first
         /// column of that row cast to Int32; readParam reads the same column as the installation
         /// ID. It returns -1 when rid is not an integer, when nothing matches or when the query
         /// fails. On a match, the installation's pending report requests are deleted.
         /// </summary>
         public int checkPwdAndRID(string pwd, string rid)
		{
            int result = -1;
			try
			{
                _databaseManager.Open();
                int ridValue;
                if (int.TryParse(rid, out ridValue))
                {
                    // Doubling single quotes keeps the password inside its SQL string literal, so
                    // "a'b" becomes Password ='a''b'. A null pwd concatenates as empty text.
                    string safePwd = pwd == null ? null : pwd.Replace("'", "''");
                    object o = _databaseManager.ExecuteScalar("select * from tblInstallations where Password ='" + safePwd + "' and InstallationID=" + ridValue);

                    if (o != null)
                    {
                        result = (Int32)o;
                        this.delete(result);
                    }
                }
			}
			catch(OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:checkPwdAndRID:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;

		}

        /// <summary>
        /// Removes every tblReportRequest row for the key and returns the manager's ExecuteNonQuery
        /// result, or 0 on error.
        /// </summary>
        public int delete(int key)
		{
			int result = 0;
			try
			{
				_databaseManager.Open();
                
				result = _databaseManager.ExecuteNonQuery("DELETE FROM tblReportRequest WHERE InstallationID= " + key.ToString());
				
			}
			catch(OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:delete:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}
        /// <summary>
        /// Deletes the installation's newest service report, meaning the one with the highest
        /// ReportID. Example: reports 4 and 9 for installation 3 leave only report 4.
        /// </summary>
        public int deleteLast(int instalID)
        {
            int result = 0;
            int lastReportID = -1;
            try
            {
                _databaseManager.Open();

                object o = _databaseManager.ExecuteScalar("(SELECT MAX([ReportID]) FROM tblServiceReports WHERE InstallationID=" + instalID + ")");
                // MAX over no rows yields DBNull, whose ToString is empty, so lastReportID stays
                // -1 and the delete targets reportID -1.
                if (o.ToString() != "")
                    lastReportID = (Int32)o;

                result = _databaseManager.ExecuteNonQuery("DELETE FROM tblServiceReports WHERE InstallationID= " + instalID + " and reportID= " + lastReportID.ToString());

            }
            catch (OleDbException e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:deleteLast:" + e.Message);
                System.Console.WriteLine(e.Message);
            }
            finally
            {
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
            }
            return result;
        }

        /// <summary>
        /// Marks the installation's newest report as failed: ReportData is emptied, ReportStatus is
        /// set to 99 and ErrorCode is set to errCod, with null stored as DBNull.
        /// </summary>
        public int updateLastReport(int instalID, string errCod)
        {
            int result = 0;
            int lastReportID = -1;
            try
            {
                _databaseManager.Open();

                object o = _databaseManager.ExecuteScalar("(SELECT MAX([ReportID]) FROM tblServiceReports WHERE InstallationID=" + instalID + ")");
                if (o.ToString() != "")
                    lastReportID = (Int32)o;

                OleDbCommand updateCommand = new OleDbCommand();
                // OleDb binds ? placeholders by position, so the single parameter added below
                // fills ErrorCode. The IDs are concatenated into the text.
                updateCommand.CommandText = "UPDATE tblServiceReports set ReportData= '', ReportStatus = 99 , ErrorCode = ?" +
                    " WHERE InstallationID= " + instalID + " and reportID= " + lastReportID.ToString();
                updateCommand.Parameters.Add("ErrorCode", OleDbType.VarChar);
                updateCommand.Parameters[0].Value = (object)errCod ?? DBNull.Value;

                result = _databaseManager.ExecuteNonQuery(updateCommand);

            }
            catch (OleDbException e)
            {
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:deleteLast:" + e.Message);
                System.Console.WriteLine(e.Message);
            }
            finally
            {
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
            }
            return result;
        }


         /// <summary>
         /// In one transaction, sets status 3 in tblInstallations and tblServiceReportUpdate for
         /// each RM-enabled installation whose status is not already 3 and whose due date is
         /// earlier than three hours from now. Example: at 11:30 a due date of 14:00 qualifies,
         /// because 14:00 is before 14:30. Only the tblInstallations updates are counted. After a
         /// rollback, the count reached before the failure is still returned.
         /// </summary>
         public int checkReportStatus()
		{
            int result=0 ;
			try
			{
				_databaseManager.Open();
				_dataReader = _databaseManager.ExecuteTransactionReader("select * from tblInstallations where LastServiceReportStatus <> 3 and RMEnable=1 and ServiceReportDueDate < DateAdd(\"h\",3,Now)");
				
				while (_dataReader.Read())
				{
					// Column 0 is read as the installation ID with no null check.
					int instID = _dataReader.GetInt32(0);
					result += _databaseManager.ExecuteTransactionNonQuery("UPDATE tblInstallations set LastServiceReportStatus= 3 WHERE InstallationID=" + instID);
					// Runs in the same transaction, while the reader is still open, and its count
					// is not added to result.
					_databaseManager.ExecuteTransactionNonQuery("UPDATE tblServiceReportUpdate set Status= 3 WHERE InstallationID=" + instID);
				}

                _databaseManager.Commit();
				
			}
			catch( OleDbException e)
			{
                try 
			    {
                    if (_databaseManager != null)
                        _databaseManager.Rollback();
			    }
			    catch( OleDbException roll)
			    {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "accessManage:checkReportStatus: roll back transaction failed ->" + roll.Message);
			    }
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:checkReportStatus:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}

         /// <summary>
         /// Stores dateNxR as a quoted literal after doubling its quotes, and leaves the database
         /// to interpret the text as a date. Returns the manager's result, or 0 on error.
         /// </summary>
         public int updateDueDate(int InstId, string dateNxR)
		{
			int result = 0;
			try
			{
                _databaseManager.Open();
                string safeDate = dateNxR == null ? null : dateNxR.Replace("'", "''");
                result = _databaseManager.ExecuteNonQuery("UPDATE tblInstallations set ServiceReportDueDate = '" + safeDate + "' WHERE InstallationID=" + InstId);
			}
			catch( OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:updateDueDate:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
				if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}
        /// <summary>
        /// Sets LastServiceReportStatus for one installation and returns the manager's result,
        /// which is 0 on error.
        /// </summary>
        public int updateTblInstallations(int instID, int status)
		{
			int result = 0;
			try
			{
                _databaseManager.Open();
                result = _databaseManager.ExecuteNonQuery("UPDATE tblInstallations set LastServiceReportStatus=" + status + " WHERE InstallationID=" + instID);
			}
			catch( OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:updateTblInstallations:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
				if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}
        /// <summary>
        /// Fills a new installParam from the matching tblInstallations row, reading columns by
        /// position from 0 to 12. Null columns leave the matching field at its default.
        /// </summary>
        public void readParam(int installID)
		{
			try
			{
                _databaseManager.Open();
                _dataReader = _databaseManager.ExecuteReader("select * from tblInstallations where InstallationID=" + installID);
				
				if (_dataReader.Read())
				{
                    installParam = new tblInstallIDParam();
				    installParam.InstallationId = _dataReader.GetInt32(0);
				    if (!_dataReader.IsDBNull(1))
					    installParam.InstallationName = _dataReader.GetString(1);
				    if (!_dataReader.IsDBNull(2))
					    installParam.IPAddress = _dataReader.GetString(2);
				    if (!_dataReader.IsDBNull(3))
					    installParam.IPPort = _dataReader.GetInt32(3);
				    if (!_dataReader.IsDBNull(4))
				    {
					    installParam.PhoneNumber1 = _dataReader.GetString(4);
					    // A phone number is kept only if it parses as an Int32. For example,
					    // "12-34" fails with a format error and "3000000000" overflows, and both
					    // become "-1".
					    try{ Int32.Parse(installParam.PhoneNumber1);}
					    catch{installParam.PhoneNumber1 = "-1";}
				    }
				    if (!_dataReader.IsDBNull(5))
				    {
					    installParam.PhoneNumber2 = _dataReader.GetString(5);
					    try{ Int32.Parse(installParam.PhoneNumber2);}
					    catch{installParam.PhoneNumber2 = "-1";}
				    }
				    if (!_dataReader.IsDBNull(6))
					    installParam.ServiceReportDueDate = _dataReader.GetDateTime(6);
				    if (!_dataReader.IsDBNull(7))
					    installParam.LastSeriviceReportStatus = _dataReader.GetInt32(7);
				    if (!_dataReader.IsDBNull(8))
					    installParam.LastServiceReportId = _dataReader.GetInt32(8);
				    // GetValue().ToString() turns the password into text whatever the column type
				    // is.
				    if (!_dataReader.IsDBNull(9))
					    installParam.Password = _dataReader.GetValue(9).ToString();
				    if (!_dataReader.IsDBNull(10))
					    installParam.Frequency = _dataReader.GetInt32(10);
				    if (!_dataReader.IsDBNull(11))
					    installParam.RMEnable = _dataReader.GetInt32(11);
                    if (!_dataReader.IsDBNull(12))
					    installParam.OutCommsEnable = _dataReader.GetInt32(12);
				}
				
			}
			catch(OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:readParam:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
		}

        /// <summary>
        /// In one transaction, points the installation's tblServiceReportUpdate row at its newest
        /// ReportID with the given status and the current time, and inserts that row when none
        /// exists. Example: with no row for installation 5 and a newest report 9, the update
        /// returns 0 and the insert adds (5,'2',9,Now()).
        /// </summary>
        public int updateReportUpdate(int installationID, int status)
		{
		    int result = 0;
		    int lastReportID = 0;
			
			try
			{
                _databaseManager.Open();
                object o = _databaseManager.ExecuteTransactionScalar("(SELECT MAX([ReportID]) FROM tblServiceReports WHERE InstallationID=" + installationID + ")");
				// DBNull from MAX over no reports becomes empty text, so lastReportID stays 0.
				if (o.ToString() != "")
					lastReportID = (Int32)o;
				
				result = _databaseManager.ExecuteTransactionNonQuery("UPDATE tblServiceReportUpdate set Status=" + status + ",ReportID=" + lastReportID + ",ReportDateTime=Now() WHERE InstallationID=" + installationID);
				// A 0 result is read as no row updated, which is what triggers the insert.
				if (result == 0)
                    result = _databaseManager.ExecuteTransactionNonQuery("INSERT INTO tblServiceReportUpdate (InstallationID,Status,ReportID,ReportDateTime) values (" + installationID + ",'" + status + "'," + lastReportID + ",Now())");
				
				_databaseManager.Commit();
				
			}
			catch( OleDbException e)
			{
			    try
			    {
                    _databaseManager.Rollback();
			    }
			    catch(OleDbException roll)
			    {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "accessManage:updateReportUpdate: roll back transaction failed ->" + roll.Message);
			    }
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:updateReportUpdate:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_dataReader != null)
                    _dataReader.Close();
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}

        /// <summary>
        /// Writes the whole seconds elapsed since the start of 2000 into every tblServiceAlive row,
        /// and inserts a row when none is updated. Example: one day and 30 seconds after that point
        /// gives 86430. The int cast drops fractional seconds. Returns the manager's result.
        /// </summary>
        public int insertReportServiceData()
        {
            int result = 0;
            OleDbTransaction scope = null;
			
            try
            {
                _databaseManager.Open();
                string time = " " + ((int)(DateTime.Now - DateTime.Parse("1/1/2000")).TotalSeconds).ToString();
                result = _databaseManager.ExecuteTransactionNonQuery("UPDATE tblServiceAlive set reportServiceDateTime =" + time);
                LogManager.LogManager.Instance.log(abLogger.typeLog.INFORMATION, 5u, "accessManage:insertReportServiceData: Time " + time);

				
				if (result == 0)
                    result = _databaseManager.ExecuteTransactionNonQuery("INSERT INTO tblServiceAlive (reportServiceDateTime ) values (" + time + ")");
                
				_databaseManager.Commit();
				
			}
			catch( OleDbException e)
			{
			    try
			    {
                    if (scope != null)
                        _databaseManager.Rollback();
			    }
			    catch(OleDbException roll)
			    {
                    LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 1u, "accessManage:insertReportServiceData: roll back transaction failed ->" + roll.Message);
			    }
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:insertReportServiceData:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
        }
		/// <summary>
		/// Stores one service report with the current time. Only status 5 compresses reportData
		/// into the blob; other statuses store an empty blob and ignore reportData. If compression
		/// fails, the row is stored with an empty blob, status 99 and error code "3001". Any
		/// exception is logged, and 0 is returned in that case.
		/// </summary>
		public int insertServiceReport(int installationID, string reportData, int reportStatus,string errCod)
		{
			int result = 0;
			try
			{
                _databaseManager.Open();
                // The default blob is empty, and compress replaces it through ref.
                byte[] reportBlob = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes("");
				int err;
				if (5 == reportStatus)
				{
					err = compress(reportData, ref reportBlob);
					if (err != 0)
					{
						errCod = "3001";
						reportBlob = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes("");
						reportStatus=99;
						LogManager.LogManager.Instance.log(LogManager.abLogger.typeLog.ERROR, 1, "Compress function Failed: result= " + err.ToString());
						System.Console.WriteLine("Compress function Failed: result= " + err.ToString());
					}
				}

                OleDbCommand insertCommand = new OleDbCommand();
                // The Parameters.Add calls below must follow this column order, because the
                // placeholders bind by position.
                insertCommand.CommandText = "INSERT INTO tblServiceReports (InstallationID,ReportDateTime, ReportData,ReportStatus, ErrorCode) values (?,?,?,?,?)";
				insertCommand.Parameters.Add("InstallationID",OleDbType.Integer);
				insertCommand.Parameters.Add("ReportDateTime",OleDbType.Date);
				insertCommand.Parameters.Add("ReportData",OleDbType.Binary);
				insertCommand.Parameters.Add("ReportStatus",OleDbType.Integer);
				insertCommand.Parameters.Add("ErrorCode",OleDbType.VarChar);

				insertCommand.Parameters[0].Value = installationID;
				insertCommand.Parameters[1].Value = DateTime.Now;
				insertCommand.Parameters[2].Value = reportBlob;
				insertCommand.Parameters[3].Value = reportStatus;
				insertCommand.Parameters[4].Value = (object)errCod ?? DBNull.Value;
                
                result = _databaseManager.ExecuteNonQuery(insertCommand);
				
			}
			catch( OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:insertServiceReport:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			catch(Exception ex)
			{
				LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:insertServiceReport:" + ex.Message);
				System.Console.WriteLine(ex.Message);
			}
			finally
			{
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}
        /// <summary>
        /// Adds one request row and returns the manager's result, or 0 on error.
        /// </summary>
        public int insertReportRequest(int installationID, int requestType)
		{
		    int result = 0;
			
			try
			{
                _databaseManager.Open();
                result = _databaseManager.ExecuteNonQuery("INSERT INTO tblReportRequest (InstallationID,RequestType) values (" + installationID + "," + requestType+ ")");
				
			}
			catch( OleDbException e)
			{
                LogManager.LogManager.Instance.log(abLogger.typeLog.ERROR, 2u, "accessManage:insertReportRequest:" + e.Message);
			    System.Console.WriteLine(e.Message);
			}
			finally
			{
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;
		}
		/// <summary>
		/// Returns the uncompress result, 0 when reportID is not an integer, or -1 when the report
		/// does not exist or has no data. The output buffer is sized at ten times the compressed
		/// length, so data that compresses by more than that does not fit.
		/// </summary>
		public int selectReport(string reportID, ref string reportValue)
		{
			string sReportValue = "";
			int result = 0;
			try
			{
				_databaseManager.Open();
				int reportIDValue;
				// A non-integer reportID skips the query, leaves reportValue untouched and returns
				// 0.
				if (int.TryParse(reportID, out reportIDValue))
				{
					// A missing report makes this cast or the Length access throw a non-OleDb
					// exception, caught below.
					byte[] reportBlob = (byte[])_databaseManager.ExecuteScalar("select reportData from tblServiceReports where ReportID=" + reportIDValue);
					// For example, a 200-byte blob gives uncompress a 2000-byte limit.
					result = uncompress(reportBlob, ref sReportValue,(uint)reportBlob.Length*10);
					
					// reportValue is set whatever uncompress returned.
					reportValue = sReportValue;
				}
			}
			
			catch( OleDbException e)
			{
				System.Console.WriteLine(e.Message);
			}
			catch(Exception ex)
			{
				// An OleDbException, in contrast, leaves result at 0 and is not logged.
				result = -1;
				System.Console.WriteLine(ex.Message);
			}
			finally
			{
                if (_databaseManager != null)
                    _databaseManager.Close();
			}
			return result;

		}
	}
}
