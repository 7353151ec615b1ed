namespace Telririx.SmoothNooz.Web
{
    public partial class SmoothNooz
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
