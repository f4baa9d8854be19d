namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// An error text returned to the client; IsDemo marks the message shown in demo mode.
    /// </summary>
    public class ErrorMessage
    {
        public ErrorMessage(string message, bool isDemo)
        {
            Message = message;
            IsDemo = isDemo;
        }

        public string Message { get; }

        public bool IsDemo { get; }
    }
}
