/*
 * Names the debug-level events. XtractorLogMessage.DebugLog writes a member's name into the log
 * line through ToString, so renaming a member changes the logged text.
 */
namespace Xtractor.Logging
{
    internal enum DebugMessage
    {
        FoundingSource,
        ValidatingActiveDirectoryObject,
        GettingOrganizationDataSets,
        GettingCorporateEmails,
        GettingEmployeeData,
        GeneratingOrganizationKeyPair,
        ParsingPublicKey,
        UploadingPublicKey,
        ParsingPrivateKey,
        AddingEmployees,
        GettingEmployeeStatus,
        ActivatingEmployees,
        DeactivatingEmployees,
        UpdatingEmployees,
        InitializingConfiguration,
        GettingCorporateEmailList,
        FoundUsers,
        /// <summary>
        /// The manual source uses this member to print how many users were typed in.
        /// </summary>
        ShowEmployeeInfo,
        ValidatingAuthorizationAttributes
    }
}
