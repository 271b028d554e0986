namespace Communication.Core
{
    /// <summary>
    /// Outcome of one order executed on a link
    /// </summary>
    public class CommResult
    {
        private readonly string message;

        public CommResult(bool isError, string message)
        {
            IsError = isError;
            this.message = message;
        }

        public bool IsError { get; private set; }

        public override string ToString()
        {
            return message ?? string.Empty;
        }
    }
}
