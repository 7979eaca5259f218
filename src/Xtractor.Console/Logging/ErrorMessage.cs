/*
 * Names the error-level events for XtractorLogMessage.ErrorLog, which logs each member's name
 * through ToString, so renaming a member changes the log text.
 */
namespace Xtractor.Logging
{
    internal enum ErrorMessage
    {
        InvalidPrivateKey,
        ErrorConnection,
        InvalidActiveDirectoryObject,
        DirectoryServicesReferralError,
        OrganizationNotFound,
        PublicKeyAlreadyExist,
        InvalidAuthorizationAttributes,
        ExpiredAccessToken,
        OrganizationDeactivated,
        InvalidPublicKey,
        IncorrectPublicKey,
        InvalidConfiguration,
        InvalidCsvFile,
        FileNotFound,
        PublicKeyNotFound,
        UnauthorizedAccess
    }
}
