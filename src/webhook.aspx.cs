/*
 * Handles an incoming webhook request. It checks the request with telegram_webhook.FromTelegram,
 * reads and parses the JSON body, and, for an update with a non-null message, passes chat id,
 * sender id, username and text through SaveMessage to telegram_webhook.SaveToDB.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.Script.Serialization;

namespace galtatix
{
    public partial class webhook : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A failed check returns 403 before the body is read, so nothing is parsed or saved.
            if (!telegram_webhook.FromTelegram(Request))
            {
                Response.StatusCode = 403;
                return;
            }
            string json;
            using (var reader = new StreamReader(Request.InputStream))
                json = reader.ReadToEnd();

            if (!string.IsNullOrEmpty(json))
            {
                var serializer = new JavaScriptSerializer();
                dynamic data = serializer.Deserialize<dynamic>(json);
                if (data.ContainsKey("message") && data["message"] != null)
                {
                    dynamic message = data["message"];
                    long chatId = message["chat"]["id"];
                    long userId = message["from"]["id"];
                    // Parsed JSON objects are dictionaries, so absent optional keys are checked
                    // first and replaced with empty strings.
                    string username = message["from"].ContainsKey("username") ? message["from"]["username"] : "";
                    string text = message.ContainsKey("text") ? message["text"] : "";

                    SaveMessage(chatId, userId, username, text);
                }
            }

            // Bodies that are empty or carry no message still get 200.
            Response.StatusCode = 200;
        }

        private void SaveMessage(long chatId, long userId, string username, string text)
        {
            telegram_webhook.SaveToDB(chatId, userId, username, text);
        }
    }
}
