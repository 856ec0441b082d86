/// <summary>
/// A chat message's sender, recipient, text and time, each as a string.
/// </summary>
public class ChatMessage
{
    public string FromUser { get; set; }
    public string ToUser { get; set; }
    public string Message { get; set; }
    public string Time { get; set; }
}
