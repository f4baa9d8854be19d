namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// Content of a failed repository response: carries the error.
    /// </summary>
    public class Failure<T>
    {
        public Failure(T error)
        {
            Error = error;
        }

        public T Error { get; }
    }
}
