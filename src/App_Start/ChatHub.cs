/*
 * Holds private chat messages in one process-wide list and relays them over SignalR. OnConnected
 * records each client's lowercased user name against its connection id. SendPrivate stores the
 * message through ChatStore, pushes it to the recipient's recorded connection if there is one, and
 * echoes it to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

public static class ChatStore
{
    /// <summary>
    /// Shared by all requests and only touched under SyncRoot, so messages stay in the order they
    /// were sent.
    /// </summary>
    private static readonly List<ChatMessage> Messages = new List<ChatMessage>();
    private static readonly object SyncRoot = new object();

    public static void AddMessage(string from, string to, string message)
    {
        lock (SyncRoot)
        {
            Messages.Add(new ChatMessage
            {
                FromUser = from,
                ToUser = to,
                Message = message,
                Time = DateTime.Now.ToString("hh:mm tt")
            });
        }
    }

    public static List<ChatMessage> GetChat(string u1, string u2)
    {
        // Names are stored lowercased, so "Bob" and "bob" read the same conversation.
        u1 = u1.ToLower();
        u2 = u2.ToLower();

        lock (SyncRoot)
        {
            // Matches both directions and copies the result inside the lock, so later adds don't
            // change the returned list.
            return Messages
                .Where(m =>
                    (m.FromUser == u1 && m.ToUser == u2) ||
                    (m.FromUser == u2 && m.ToUser == u1)
                )
                .ToList();
        }
    }
}

public class ChatHub : Hub
{
    /// <summary>
    /// Maps a lowercased user name to its latest connection id, and reconnecting under the same
    /// name overwrites it.
    /// </summary>
    private static ConcurrentDictionary<string, string> Users =
        new ConcurrentDictionary<string, string>();

    public override Task OnConnected()
    {
        var user = Context.QueryString["user"]?.Trim().ToLower();

        if (!string.IsNullOrEmpty(user))
        {
            Users[user] = Context.ConnectionId;
            Debug.WriteLine("CONNECTED => " + user + " : " + Context.ConnectionId);
        }

        return base.OnConnected();
    }

    public void SendPrivate(string from, string to, string message)
    {
        from = from.ToLower();
        to = to.ToLower();

        Debug.WriteLine("SEND " + from + " -> " + to + ": " + message);

        ChatStore.AddMessage(from, to, message);

        string connectionId;
        if (Users.TryGetValue(to, out connectionId))
        {
            Debug.WriteLine("DELIVER TO " + to);
            Clients.Client(connectionId).receiveMessage(from, message);
        }
        else
        {
            Debug.WriteLine("USER NOT FOUND: " + to);
        }

        Clients.Caller.receiveMessage(from, message);
    }
}
