/*
 * Names the success-level events, logged by their member names. CsvModule logs FileFound once the
 * header maps, and key generation logs CreatedPrivateKey and then CreatedPublicKey.
 */
namespace Xtractor.Logging
{
    internal enum SuccessMessage
    {
        ConfigurationFileCreated,
        CreatedPublicKey,
        CreatedPrivateKey,
        PrivateKeyFound,
        ValidatedPrivateKey,
        SuccessfulConnection,
        FoundOrganizationDataSet,
        ExtractedUserInformation,
        AddEmployee,
        ActivateEmployee,
        DeactivateEmployee,
        UpdateEmployee,
        UploadedPublicKey,
        StatusActiveEmployee,
        StatusInactiveEmployee,
        ValidatedAuthorizationAttributes,
        MailEmployee,
        FileFound,
        FetchCsvTemplate
    }
}
