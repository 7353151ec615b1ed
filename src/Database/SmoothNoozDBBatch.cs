/*
 * Reads batches and attaches their pages, sending every query through SmoothNoozDBPage.Select.
 * Both methods catch any exception, append its message to the caller's szErrors and return null,
 * so callers test for null instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Telririx.SmoothNooz.Database
{
    public class DbBatchData
    {
        public string BatchGuid { get; set; }
        public string Title { get; set; }
        public DateTime PublishDate { get; set; }
        public bool IsAvailable { get; set; }
        public SmoothNoozDBPage[] Pages { get; set; }
    }

    public static class SmoothNoozDBBatch
    {
        /// <summary>
        /// At most maxGuids BatchGuids, newest first; null on failure, the message in szErrors.
        /// </summary>
        public static string[] GetLatestBatchGuids(SqlConnection conn, int maxGuids, bool fInclOnlyAvailable, ref string szErrors)
        {
            try
            {
                List<string> guids = new List<string>();
                // With fInclOnlyAvailable true only rows with IsAvailable = 1 pass; with false the
                // second test holds for every row, so all batches come back.
                using (SqlDataReader reader = SmoothNoozDBPage.Select(conn, "SELECT BatchGuid FROM Batch WHERE IsAvailable = 1 OR @onlyAvailable = 0 ORDER BY PublishDate DESC",
                    new SqlParameter("@onlyAvailable", fInclOnlyAvailable)))
                {
                    // The count is checked before Read, so with maxGuids 3 a fourth row is never
                    // read, and zero or less yields an empty array.
                    while (guids.Count < maxGuids && reader.Read())
                        guids.Add(reader.GetString(0));
                }
                return guids.ToArray();
            }
            catch (Exception x)
            {
                szErrors += x.Message;
                return null;
            }
        }

        /// <summary>
        /// The batch strGuid (or, unless fMainBatchGuid, of the page strGuid) with its pages.
        /// </summary>
        public static DbBatchData SelectBatchDataByGuid(SqlConnection conn, string strGuid, bool fMainBatchGuid, bool bInclStories, ref string szErrors)
        {
            try
            {
                DbBatchData batch = null;
                // Searching by page guid, the left join finds the single batch owning that page;
                // by batch guid, a batch with several pages gives one row per page and only the
                // first is read.
                using (SqlDataReader reader = SmoothNoozDBPage.Select(conn, "SELECT b.BatchGuid, b.Title, b.PublishDate, b.IsAvailable FROM Batch b LEFT JOIN Page p ON p.BatchGuid = b.BatchGuid WHERE "
                    + (fMainBatchGuid ? "b.BatchGuid" : "p.PageGuid") + " = @guid", new SqlParameter("@guid", strGuid)))
                {
                    if (reader.Read())
                        batch = new DbBatchData { BatchGuid = reader.GetString(0), Title = reader.GetString(1), PublishDate = reader.GetDateTime(2), IsAvailable = reader.GetBoolean(3) };
                }
                // The batch reader is already disposed here, as the pages query opens its own
                // reader on this connection. If that query fails, Pages stays null but the batch
                // is still returned. With a page guid, Pages holds only that page.
                if (batch != null)
                    batch.Pages = SmoothNoozDBPage.SelectByGuid(conn, strGuid, fMainBatchGuid, bInclStories, ref szErrors);
                return batch;
            }
            catch (Exception x)
            {
                szErrors += x.Message;
                return null;
            }
        }
    }
}
