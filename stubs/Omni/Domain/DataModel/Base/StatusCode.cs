// Stand-in for the maker's client framework: status codes the commerce service reports.
namespace MelriVik.Omni.Domain.DataModel.Base
{
    /// <summary>
    /// Sent by name in the service's error answers; CommunicationFailure is raised on this side
    /// when the service cannot be reached.
    /// </summary>
    public enum StatusCode
    {
        Error = 0,
        CommunicationFailure,
        ItemNotFound,
        AuthenticationFailed,
        EmailExist,
        AccountEmailInvalid,
        UserNameExists,
        UserNameInvalid,
        EmailInvalid,
        AccountNotFound,
        ObjectNotFound
    }
}
