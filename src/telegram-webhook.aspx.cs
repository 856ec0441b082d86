/*
 * Receives Telegram bot webhook posts. A request is answered with 403 unless its secret-token
 * header equals the configured TelegramSecretToken. Otherwise the JSON body is parsed, and for a
 * message update the chat, sender and text are stored in the TelegramMessages table and pushed to
 * connected browsers through TelegramHub. An empty body or any other kind of update returns
 * without further work.
 */
using System;
using System.Web.Script.Serialization;
using galtatix.Hubs;
using System.Data.SqlClient;
using System.Configuration;

namespace galtatix
{
    public partial class telegram_webhook : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!FromTelegram(Request))
            {
                Response.StatusCode = 403;
                return;
            }
            string jsonData = new System.IO.StreamReader(Request.InputStream).ReadToEnd();
            if (string.IsNullOrEmpty(jsonData))
                return;

            dynamic update = new JavaScriptSerializer().Deserialize<dynamic>(jsonData);

            /* ===== NEW MESSAGE ===== */
            if (update.ContainsKey("message") && update["message"] != null)
            {
                long chatId = update["message"]["chat"]["id"];
                long userId = update["message"]["from"]["id"];
                // A message may lack a username or text, so each falls back to an empty string
                // instead of failing on a missing key.
                string username = update["message"]["from"].ContainsKey("username")
                                  ? update["message"]["from"]["username"]
                                  : "";
                string text = update["message"].ContainsKey("text")
                              ? update["message"]["text"]
                              : "";

                // Save to DB
                SaveToDB(chatId, userId, username, text);

                // Notify all connected browsers (SignalR)
                TelegramHub.PushMessage(
                    string.Format("{0:HH:mm:ss} | @{1} : {2}",
                    DateTime.Now, username, text)
                );
            }

            Response.StatusCode = 200; // Telegram expects 200
        }
        internal static bool FromTelegram(System.Web.HttpRequest request)
        {
            return request.Headers["X-Telegram-Bot-Api-Secret-Token"] == ConfigurationManager.AppSettings["TelegramSecretToken"];
        }
        internal static void SaveToDB(long chatId, long userId, string username, string text)
        {
            string cs = ConfigurationManager.ConnectionStrings["DB"].ConnectionString;

            using (SqlConnection con = new SqlConnection(cs))
            {
                // The bot name is fixed in the SQL text, and the four values are passed as
                // parameters, so message text is never spliced into the statement.
                SqlCommand cmd = new SqlCommand(
                  @"INSERT INTO TelegramMessages
                      (ChatId, UserId, Username, Message,botname)
                      VALUES (@c, @u, @n, @m,'SAMPLEBOT1')", con);

                cmd.Parameters.AddWithValue("@c", chatId);
                cmd.Parameters.AddWithValue("@u", userId);
                cmd.Parameters.AddWithValue("@n", username);
                cmd.Parameters.AddWithValue("@m", text);

                // The connection is opened only after the command is built, and the using block
                // closes it even if the insert throws.
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

    }
}
