namespace FenbeRen.Zero.Core
{
    /// <summary>
    /// A domain failure: a status-like code ("400", "404") and a message for the caller.
    /// </summary>
    public interface IDomainErr
    {
        string Code { get; }
        string Message { get; }
    }

    public record DummyErr(string Code, string Message) : IDomainErr;
}
