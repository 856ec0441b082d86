namespace galtatix
{
    public partial class telegram_webhook
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
