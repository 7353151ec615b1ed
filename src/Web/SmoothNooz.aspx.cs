/*
 * Builds one comma-separated string of every appSettings entry for the page to use. FillInitParams
 * walks all keys in order and writes each as key=value. Page_Load does nothing.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;


using Telririx.Utilities;
using Telririx.SmoothNooz;

namespace Telririx.SmoothNooz.Web
{
    public partial class SmoothNooz : System.Web.UI.Page
    {
        /// <summary>
        /// For settings A=1 and B=2 the result is "A=1,B=2". With no settings, or if reading them
        /// throws before any entry is added, the result is an empty string.
        /// </summary>
        public string FillInitParams()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                NameValueCollection settings = WebConfigurationManager.AppSettings;


                string settingName;
                string[] keys = settings.AllKeys;
                for (int i = 0; i < keys.Length; i++)
                {
                    settingName = keys[i];
                    // A comma goes only before the second and later pairs, so there is no leading
                    // or trailing separator.
                    if (sb.Length > 0)
                        sb.Append(",");
                    sb.AppendFormat("{0}={1}", settingName, settings[settingName]);
                }

            }
            catch (Exception x)
            {
                x.ToString();
            }

            return sb.ToString();
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }


    }
}
