/*
 * Broadcasts a server-side string to every client connected to this SignalR hub, through the
 * clients' receiveMessage handler.
 */
using Microsoft.AspNet.SignalR;

namespace galtatix.Hubs
{
    public class TelegramHub : Hub
    {
        public static void PushMessage(string message)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<TelegramHub>();
            context.Clients.All.receiveMessage(message);
        }
    }
}
