<%@ Page Language="C#" Inherits="galtatix.private_chat" %>
<!DOCTYPE html>
<html>
<body>
    <form id="form2" runat="server">
        <h2>Chat with <asp:Label ID="lblChatUser" runat="server" /></h2>
        <asp:HiddenField ID="hfFromUser" runat="server" />
        <asp:HiddenField ID="hfToUser" runat="server" />
        <ul id="messages">
            <asp:Repeater ID="rptMessages" runat="server">
                <ItemTemplate>
                    <li><%# HttpUtility.HtmlEncode(Eval("FromUser") + ": " + Eval("Message")) %> <%# Eval("Time") %></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
        <input id="text" /> <button type="button" id="send">Send</button>
    </form>
    <script src="node_modules/jquery/dist/jquery.min.js"></script>
    <script src="node_modules/signalr/jquery.signalR.min.js"></script>
    <script src="signalr/hubs"></script>
    <script>
        var me = $('#hfFromUser').val(), chat = $.connection.chatHub;
        chat.client.receiveMessage = function (from, message) {
            $('#messages').append($('<li>').text(from + ': ' + message));
        };
        $.connection.hub.qs = { user: me };
        $.connection.hub.start().done(function () {
            $('#send').click(function () {
                chat.server.sendPrivate(me, $('#hfToUser').val(), $('#text').val());
                $('#text').val('');
            });
        });
    </script>
</body>
</html>
