namespace galtatix
{
    public partial class webhook
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
