/*
 * End-to-end tests of the running site over HTTP and SignalR. Connect opens a hub connection with
 * the user in its query string and queues each receiveMessage call's arguments, joined by spaces;
 * Next takes one with a timeout, or gives null. One test covers private chat delivery, storage and
 * pages; the other posts Telegram webhook updates and checks the pushed feed and the SQLite rows.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Mono.Data.Sqlite;
using Xunit;

// Runs against the site that "./start test" serves.
public class SiteTests
{
    const string Site = "http://localhost:8080";
    static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    /// <summary>
    /// Sends the webhook secret header; posts through Http lack it and must get 403.
    /// </summary>
    static readonly HttpClient Telegram = new HttpClient { DefaultRequestHeaders = { { "X-Telegram-Bot-Api-Secret-Token", "change-me" } } };

    static BlockingCollection<string> Connect(string hub, string user, out IHubProxy proxy)
    {
        var received = new BlockingCollection<string>();
        var connection = new HubConnection(Site, "user=" + user);
        proxy = connection.CreateHubProxy(hub);
        proxy.Subscribe("receiveMessage").Received += args => received.Add(string.Join(" ", args));
        connection.Start().Wait();
        return received;
    }

    static string Next(BlockingCollection<string> received, int milliseconds = 9000)
    {
        received.TryTake(out string message, milliseconds);
        return message;
    }

    [Fact]
    public async Task PrivateMessageReachesBothAndIsKept()
    {
        string text = Guid.NewGuid().ToString();
        var alice = Connect("chatHub", "alice", out IHubProxy chat);
        var bob = Connect("chatHub", "Bob", out _);
        // Names differ in case from the connected alice and Bob, yet both must receive it.
        await chat.Invoke("SendPrivate", "Alice", "bob", text);
        Assert.Equal("alice " + text, Next(bob));
        Assert.Equal("alice " + text, Next(alice));
        Assert.Contains(text, await Http.GetStringAsync(Site + "/private_chat?me=bob&to=alice"));
        // No one is connected as nobody: the sender still gets the echo, Bob gets nothing, and the
        // message is still kept.
        await chat.Invoke("SendPrivate", "alice", "nobody", text);
        Assert.Equal("alice " + text, Next(alice));
        Assert.Null(Next(bob, 1000));
        Assert.Contains(text, await Http.GetStringAsync(Site + "/private_chat.aspx?me=nobody&to=alice"));
        // The query-string name must come back HTML-encoded.
        Assert.Contains(">bob&lt;3<", await Http.GetStringAsync(Site + "/private_chat?me=alice&to=bob<3"));
        Assert.Contains("proxies['telegramHub']", await Http.GetStringAsync(Site + "/signalr/hubs"));
    }

    [Fact]
    public async Task TelegramMessageIsSavedAndPushed()
    {
        string text = Guid.NewGuid().ToString(), message = "{\"chat\":{\"id\":5},\"from\":{\"id\":7,\"username\":\"ann\"},\"text\":\"" + text + "\"}";
        var feed = Connect("telegramHub", "", out _);
        // Each entry is path, update key and an optional dash for posting without the secret; a
        // dash expects 403, else 200.
        foreach (string post in new[] { "/telegram-webhook.aspx message", "/webhook message", "/telegram-webhook edited_message", "/webhook", "/telegram-webhook message -", "/webhook.aspx message -" })
        {
            string[] url = post.Split(' ');
            var body = new StringContent(url.Length > 1 ? "{\"" + url[1] + "\":" + message + "}" : "", null, "application/json");
            Assert.Equal(url.Length < 3 ? HttpStatusCode.OK : HttpStatusCode.Forbidden, (await (url.Length < 3 ? Telegram : Http).PostAsync(Site + url[0], body)).StatusCode);
        }
        // Two message updates are saved, but exactly one line reaches the feed, as time |
        // @username : text.
        Assert.Matches(@"^\d\d:\d\d:\d\d \| @ann : " + text + "$", Next(feed));
        Assert.Null(Next(feed, 1000));
        var db = new SqliteConnection("Data Source=../../../../src/App_Data/galtatix.db");
        db.Open();
        Assert.Equal(2L, new SqliteCommand("SELECT COUNT(*) FROM TelegramMessages WHERE ChatId = 5 AND UserId = 7 AND Username = 'ann' AND botname = 'SAMPLEBOT1' AND Message = '" + text + "'", db).ExecuteScalar());
    }
}
