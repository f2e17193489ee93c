/// <summary>
/// Account creation results; Success is zero and Unknown comes last at ten.
/// </summary>
public enum NewAccountErrorCode
{
    Success,
    LoginTooShort,
    WrongPassword,
    ExistingId,
    ExistingMail,
    NullId,
    NullMail,
    NullPassword,
    NullDescription,
    ExistingMailConnected,
    Unknown
}
