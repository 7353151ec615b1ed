/*
 * Reads pages, their story headlines and thumbnails, with each query going through Select, which
 * returns an open reader on the caller's connection. Each public method gathers rows into a list
 * inside a using block and returns an array, or on any exception appends the message to szErrors
 * and returns null. fMainBatchGuid only picks which column strGuid is compared with, so one guid
 * can address a whole batch or a single page.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Telririx.SmoothNooz.Database
{
    public class DbThumbnail
    {
        public string PageGuid { get; set; }
        public string ObjectId { get; set; }
        public string ImageUrl { get; set; }
    }

    public class SmoothNoozDBPage
    {
        public string PageGuid { get; set; }
        public string BatchGuid { get; set; }
        public int PageNumber { get; set; }
        public string DeepZoomSource { get; set; }
        /// <summary>Headlines in StoryNumber order; null unless stories were asked for.</summary>
        public string[] Stories { get; set; }

        /// <summary>
        /// The pages of the batch strGuid (or, unless fMainBatchGuid, the page strGuid) in order.
        /// </summary>
        public static SmoothNoozDBPage[] SelectByGuid(SqlConnection conn, string strGuid, bool fMainBatchGuid, bool bInclStories, ref string szErrors)
        {
            try
            {
                List<SmoothNoozDBPage> pages = new List<SmoothNoozDBPage>();
                // Only the column name is spliced into the text, chosen from two fixed strings;
                // the guid itself travels as a parameter.
                using (SqlDataReader reader = Select(conn, "SELECT PageGuid, BatchGuid, PageNumber, DeepZoomSource FROM Page WHERE "
                    + (fMainBatchGuid ? "BatchGuid" : "PageGuid") + " = @guid ORDER BY PageNumber", new SqlParameter("@guid", strGuid)))
                {
                    while (reader.Read())
                        pages.Add(new SmoothNoozDBPage { PageGuid = reader.GetString(0), BatchGuid = reader.GetString(1), PageNumber = reader.GetInt32(2), DeepZoomSource = reader.GetString(3) });
                }
                // The page reader is closed before this loop, so each per-page story query can
                // open its own reader; this costs one query per page.
                if (bInclStories)
                {
                    foreach (SmoothNoozDBPage page in pages)
                    {
                        List<string> stories = new List<string>();
                        using (SqlDataReader reader = Select(conn, "SELECT Headline FROM Story WHERE PageGuid = @guid ORDER BY StoryNumber", new SqlParameter("@guid", page.PageGuid)))
                        {
                            while (reader.Read())
                                stories.Add(reader.GetString(0));
                        }
                        // A page without stories gets an empty array, so a null Stories means only
                        // that stories were not requested.
                        page.Stories = stories.ToArray();
                    }
                }
                return pages.ToArray();
            }
            catch (Exception x)
            {
                szErrors += x.Message;
                return null;
            }
        }

        /// <summary>
        /// The thumbnails strObjectId of the batch (or page) strGuid, in page order.
        /// </summary>
        public static DbThumbnail[] SelectThumbsByGuid(SqlConnection conn, string strGuid, string strObjectId, bool fMainBatchGuid, ref string szErrors)
        {
            try
            {
                List<DbThumbnail> thumbs = new List<DbThumbnail>();
                // The inner join drops pages with no matching thumbnail: with three pages and a
                // thumbnail for two, two entries come back, ordered by page number.
                using (SqlDataReader reader = Select(conn, "SELECT t.PageGuid, t.ObjectId, t.ImageUrl FROM Thumbnail t JOIN Page p ON p.PageGuid = t.PageGuid WHERE p."
                    + (fMainBatchGuid ? "BatchGuid" : "PageGuid") + " = @guid AND t.ObjectId = @objectId ORDER BY p.PageNumber",
                    new SqlParameter("@guid", strGuid), new SqlParameter("@objectId", strObjectId)))
                {
                    while (reader.Read())
                        thumbs.Add(new DbThumbnail { PageGuid = reader.GetString(0), ObjectId = reader.GetString(1), ImageUrl = reader.GetString(2) });
                }
                return thumbs.ToArray();
            }
            catch (Exception x)
            {
                szErrors += x.Message;
                return null;
            }
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it before the next query on the
        /// same connection, unless that connection allows multiple active result sets. The
        /// connection must already be open.
        /// </summary>
        internal static SqlDataReader Select(SqlConnection conn, string szSql, params SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(szSql, conn);
            cmd.Parameters.AddRange(parameters);
            return cmd.ExecuteReader();
        }
    }
}
