namespace galtatix
{
    public partial class private_chat
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form2;

        protected global::System.Web.UI.WebControls.HiddenField hfFromUser;

        protected global::System.Web.UI.WebControls.HiddenField hfToUser;

        protected global::System.Web.UI.WebControls.Label lblChatUser;

        protected global::System.Web.UI.WebControls.Repeater rptMessages;
    }
}
