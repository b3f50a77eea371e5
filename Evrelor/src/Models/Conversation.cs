namespace Evrelor.Models
{
    /// <summary>
    /// The messages exchanged with one user, shown by that user's name and the latest message.
    /// </summary>
    public class Conversation
    {
        public User User { get; set; }

        public Message LastMessage { get; set; }

        public string Title => User?.FullName;
    }
}
