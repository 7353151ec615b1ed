/*
 * A WCF service that lets the client read news batch and page data from SQL Server. Each operation
 * builds its own connection from GetConnectionString, opens it, and calls one static query on
 * SmoothNoozDBBatch or SmoothNoozDBPage. It then closes the connection, and the using block
 * disposes it. No state is shared between calls. Any exception is written to the event log as two
 * entries, a context line and the message. The caller then gets null, except GetLatestBatchGuids,
 * which returns an empty array.
 */
using System;

using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.Web;
using System.Web.Configuration;

using Telririx.Utilities;
using Telririx.SmoothNooz;

using Telririx.SmoothNooz.Database;
using Telririx.SmoothNooz.Diagnostics;

namespace Telririx.SmoothNooz.Web
{
    /// <summary>
    /// Allowed means the service runs with or without ASP.NET compatibility mode, depending on how
    /// the host is configured.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceContract(Namespace="")]
    public class SmoothNoozDataService
    {
        /// <summary>
        /// Returns batch GUIDs from the latest batch query. The maxGuids argument may be overridden
        /// by configuration. fInclOnlyAvailable is passed through unchanged.
        /// </summary>
        [OperationContract]
        public string[] GetLatestBatchGuids(int maxGuids, bool fInclOnlyAvailable)
        {
            string[] guids = null;

            try
            {
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(GetConnectionString());

                using (SqlConnection conn = new SqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();
                    {
                        try
                        {
                            // When MaxPublicationsListedInClient parses as an integer, it wins
                            // over the caller's value. For example, a setting of "25" with
                            // maxGuids=10 gives 25. A missing setting or "abc" fails TryParse and
                            // keeps 10.
                            string szConfigMaxGuids = WebConfigurationManager.AppSettings[Parameters.WebConfig.MaxPublicationsListedInClient];
                            int iConfigMaxGuids;
                            if (Int32.TryParse(szConfigMaxGuids, out iConfigMaxGuids))
                                maxGuids = iConfigMaxGuids;  // override
                        }
                        catch (Exception x)
                        {
                            // A failure reading the setting only triggers an assert in debug
                            // builds. The query still runs with the caller's limit.
                            Debug.Assert(false, x.ToString());
                        }

                        string szErrors = string.Empty;
                        guids = SmoothNoozDBBatch.GetLatestBatchGuids(conn, maxGuids, fInclOnlyAvailable, ref szErrors);
                    }
                    conn.Close();
                }
            }
            catch (Exception exc)
            {
                EventLogHelper.RecordEvent("GetLatestBatchGuids() Failed in DataSvc", System.Diagnostics.EventLogEntryType.Error);
                EventLogHelper.RecordEvent(exc.Message, System.Diagnostics.EventLogEntryType.Error);
            }

            // The caller never gets null from this operation: on failure or no result it gets a
            // zero-length array.
            if (null == guids)
                guids = new string[0];
            return guids;
        }

        /// <summary>
        /// Returns the batch data for one GUID, with stories when bInclStories is true. Returns
        /// null if the lookup fails.
        /// </summary>
        [OperationContract]
        public DbBatchData SelectBatchDataByGuid(string strBatchGuid, bool bInclStories)
        {
            DbBatchData dbBatchData = null;
            try
            {
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(GetConnectionString());

                using (SqlConnection conn = new SqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();
                    {
                        string szErrors = string.Empty;
                        dbBatchData = SmoothNoozDBBatch.SelectBatchDataByGuid(conn, strBatchGuid, /*FMainBatchGuid*/ true, bInclStories, ref szErrors);
                    }
                    conn.Close();
                }
            }
            catch (Exception exc)
            {
                // The GUID goes into the log text so a failed lookup can be traced to the request
                // that caused it.
                EventLogHelper.RecordEvent(string.Format("SelectBatchDataByGuid() Failed in DataSvc - strGuid = '{0}'", strBatchGuid), System.Diagnostics.EventLogEntryType.Error);
                EventLogHelper.RecordEvent(exc.Message, System.Diagnostics.EventLogEntryType.Error);
            }

            return dbBatchData;
        }


        /// <summary>
        /// Returns the page records for a GUID, passing true as the third argument and bInclStories
        /// through. Returns null on failure.
        /// </summary>
        [OperationContract]
        public SmoothNoozDBPage[] SelectByGuid(string strGuid, bool bInclStories)
        {
            SmoothNoozDBPage[] spp = null;

            try
            {
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(GetConnectionString());

                using (SqlConnection conn = new SqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();
                    {
                        string szErrors = string.Empty;
                        spp = SmoothNoozDBPage.SelectByGuid(conn, strGuid, true, bInclStories, ref szErrors);
                    }
                    conn.Close();
                }
            }
            catch (Exception exc)
            {
                EventLogHelper.RecordEvent(string.Format("SelectByGuid() Failed in DataSvc - strGuid = '{0}'", strGuid), System.Diagnostics.EventLogEntryType.Error);
                EventLogHelper.RecordEvent(exc.Message, System.Diagnostics.EventLogEntryType.Error);
            }

            return spp;
        }

        /// <summary>
        /// Returns thumbnail records for a GUID and object id. Returns null on failure.
        /// </summary>
        [OperationContract]
        public DbThumbnail[] SelectThumbsByGuid(string strGuid, string strObjectId)
        {
            DbThumbnail[] dbt = null;

            try
            {
                SqlConnectionStringBuilder csBuilder = new SqlConnectionStringBuilder(GetConnectionString());

                using (SqlConnection conn = new SqlConnection(csBuilder.ConnectionString))
                {
                    conn.Open();
                    {
                        string szErrors = string.Empty;
                        dbt = SmoothNoozDBPage.SelectThumbsByGuid(conn, strGuid, strObjectId, true, ref szErrors);
                    }
                    conn.Close();
                }
            }
            catch (Exception exc)
            {
                EventLogHelper.RecordEvent(string.Format("SelectThumbsByGuid() Failed in DataSvc - strGuid = '{0}'", strGuid), System.Diagnostics.EventLogEntryType.Error);
                EventLogHelper.RecordEvent(exc.Message, System.Diagnostics.EventLogEntryType.Error);
            }

            return dbt;
        }

        #region PrivateMethods

        /// <summary>
        /// Reads the "sncs1" connection string and tries to decrypt it. If
        /// ConnectionStringEncryptor.Decrypt reports success, the decrypted text is used. Otherwise
        /// the stored text is returned as is, so both encrypted and plain entries work. If the
        /// entry is missing, reading ConnectionString throws, and the calling operation logs that
        /// as a failure.
        /// </summary>
        protected string GetConnectionString()
        {
            string csResult = string.Empty;

            ConnectionStringSettings cs = WebConfigurationManager.ConnectionStrings["sncs1"];
            csResult = cs.ConnectionString;

            string csReal = null;
            if (ConnectionStringEncryptor.Decrypt(csResult, ref csReal))
                csResult = csReal;

            return csResult;
        }
        #endregion
    }
}
