<%@ Page MasterPageFile="~/Site.Master" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Telegram messages</h2>
    <ul id="feed"></ul>
    <script src="node_modules/jquery/dist/jquery.min.js"></script>
    <script src="node_modules/signalr/jquery.signalR.min.js"></script>
    <script src="signalr/hubs"></script>
    <script>
        $.connection.telegramHub.client.receiveMessage = function (message) {
            $('#feed').append($('<li>').text(message));
        };
        $.connection.hub.start();
    </script>
</asp:Content>
