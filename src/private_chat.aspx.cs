/*
 * Renders one private conversation. On the first request it copies the me and to query values into
 * session and hidden fields, then binds the stored messages between those two users to the
 * repeater.
 */
using System;
using System.Linq;
using System.Web.UI;

namespace galtatix
{
    public partial class private_chat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string from = Request.QueryString["me"];
                string to = Request.QueryString["to"];

                Session["User"] = from;

                lblChatUser.Text = Server.HtmlEncode(to);
                hfFromUser.Value = from;
                hfToUser.Value = to;

                BindChat();
            }
        }

        private void BindChat()
        {
            // Reads both names from the hidden fields, which keep the values set on the first
            // request.
            rptMessages.DataSource = ChatStore.GetChat(hfFromUser.Value, hfToUser.Value);
            rptMessages.DataBind();
        }
    }
}
