namespace Communication.Core
{
    /// <summary>
    /// Options of a communication link, handed on to the link with every order
    /// </summary>
    public class CommOptions
    {
    }
}
