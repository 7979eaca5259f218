/*
 * Turns a message-kind enum value plus an optional detail into one timestamped, colour-coded line
 * on standard output. Each of the four methods takes the same path: a switch picks a fixed text
 * that starts with a level tag and DateTime.Now, the detail, when given, is appended after " | ",
 * the console foreground colour is set, the line is written and the colour is reset. The class
 * holds no state, so its methods can be called in any order. Console colour is process-wide, so
 * the reset at the end of each method matters for all later output.
 */
using System;
using Xtractor.Logging;

namespace Xtractor.Utils
{
    class GenerateConsoleMessage
    {
        /// <summary>
        /// Writes a cyan "[Success]" line for the given kind; message is optional extra detail
        /// appended after the fixed text.
        /// </summary>
        internal void SuccessOutputMessage(SuccessMessage successMessage, string message = null)
        {
            // Left unassigned here because every branch of the switch below, including default,
            // assigns it before use.
            string generatedSuccessMessage;
            switch (successMessage)
            {
                case SuccessMessage.ConfigurationFileCreated:
                    // DateTime.Now is formatted with the current culture, so the timestamp layout
                    // depends on the machine's regional settings. This text ends in a space, so a
                    // detail follows with two spaces before the bar.
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Configuration File created. ";
                    break;
                case SuccessMessage.CreatedPublicKey:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Public Key Created.";
                    break;
                case SuccessMessage.CreatedPrivateKey:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Private Key Created.";
                    break;
                case SuccessMessage.PrivateKeyFound:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Private Key Found.";
                    break;
                case SuccessMessage.ValidatedPrivateKey:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Private Key Validated.";
                    break;
                case SuccessMessage.SuccessfulConnection:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Successful Connection.";
                    break;
                case SuccessMessage.FoundOrganizationDataSet:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Organization DataSet Found.";
                    break;
                case SuccessMessage.ExtractedUserInformation:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Extracted User Information.";
                    break;
                case SuccessMessage.AddEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Added User on the EvtaVo Platform.";
                    break;
                case SuccessMessage.ActivateEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Activated User on the EvtaVo Platform.";
                    break;
                case SuccessMessage.DeactivateEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Deactivated User on the EvtaVo Platform.";
                    break;
                case SuccessMessage.UpdateEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Updated User on the EvtaVo Platform.";
                    break;
                case SuccessMessage.UploadedPublicKey:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Uploaded Public Key on the EvtaVo Platform.";
                    break;
                case SuccessMessage.StatusActiveEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> User found Active on the EvtaVo Platform.";
                    break;
                case SuccessMessage.StatusInactiveEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> User found Inactive on the EvtaVo Platform.";
                    break;
                case SuccessMessage.ValidatedAuthorizationAttributes:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Validated the Authorization Values.";
                    break;
                case SuccessMessage.MailEmployee:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Employee Details sent to his Personal Mail.";
                    break;
                case SuccessMessage.FileFound:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> File Found.";
                    break;
                case SuccessMessage.FetchCsvTemplate:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> Fetched CSV Template File.";
                    break;
                // Any value without its own case, such as a newly added enum member, still prints
                // this generic success text instead of failing.
                default:
                    generatedSuccessMessage = $"[Success] {DateTime.Now} --> SuccessFully Completed Operation.";
                    break;
            }
            // Colour is set just before writing and reset right after, so only this one line is
            // cyan.
            Console.ForegroundColor = ConsoleColor.Cyan;
            // With no detail the fixed text prints alone; for example
            // SuccessOutputMessage(SuccessMessage.FileFound, "a.csv") prints "[Success] <now> -->
            // File Found. | a.csv".
            Console.WriteLine(message == null ? $"{generatedSuccessMessage}" : $"{generatedSuccessMessage} | {message}");
            // Restores the default colours so output written later by other code is not left cyan.
            Console.ResetColor();
        }
        /// <summary>
        /// Writes a yellow "[Debug]" progress line for the given kind, with an optional detail
        /// after the fixed text.
        /// </summary>
        internal void DebugOutputMessage(DebugMessage debugMessage, string message = null)
        {
            string generatedDebugMessage;
            switch (debugMessage)
            {
                case DebugMessage.FoundingSource:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Founded Source.";
                    break;
                case DebugMessage.ValidatingActiveDirectoryObject:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Validating Active Directory Object.";
                    break;
                case DebugMessage.GettingOrganizationDataSets:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Getting Organization DataSet.";
                    break;
                case DebugMessage.GettingCorporateEmails:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Getting Corporate Emails.";
                    break;
                case DebugMessage.GettingEmployeeData:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Getting Employee Data.";
                    break;
                case DebugMessage.GeneratingOrganizationKeyPair:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Generating Organization Public/Private Keys";
                    break;
                case DebugMessage.ParsingPublicKey:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Validating Public Key.";
                    break;
                case DebugMessage.UploadingPublicKey:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Uploading Public Key.";
                    break;
                case DebugMessage.ParsingPrivateKey:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Validating Private Key.";
                    break;
                case DebugMessage.AddingEmployees:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Adding User to the EvtaVo Platform.";
                    break;
                case DebugMessage.GettingEmployeeStatus:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Getting User Status from the EvtaVo Platform.";
                    break;
                case DebugMessage.ActivatingEmployees:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Activating User on the EvtaVo Platform.";
                    break;
                case DebugMessage.DeactivatingEmployees:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Deactivating User on the EvtaVo Platform.";
                    break;
                case DebugMessage.UpdatingEmployees:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Updating Employee on the EvtaVo Platform.";
                    break;
                case DebugMessage.InitializingConfiguration:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Initializing Configuration File.";
                    break;
                case DebugMessage.GettingCorporateEmailList:
                     generatedDebugMessage = $"[Debug] {DateTime.Now} --> Getting Corporate Email of the Users.";
                    break;
                case DebugMessage.FoundUsers:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Users Found.";
                    break;
                case DebugMessage.ShowEmployeeInfo:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> User Information.";
                    break;
                case DebugMessage.ValidatingAuthorizationAttributes:
                    generatedDebugMessage = $"[Debug] {DateTime.Now} --> Validating Authorization Attributes.";
                    break;
                // Unlike the other three methods there is no generic text here. A null
                // interpolates as empty, so an unlisted value prints an empty line, or just " |
                // detail" when a detail is given.
                default:
                    generatedDebugMessage = null;
                    break;
            }
            // Yellow marks debug lines apart from cyan success and dark red error or failure
            // lines.
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(message == null ? $"{generatedDebugMessage}" : $"{generatedDebugMessage} | {message}");
            Console.ResetColor();
        }
        /// <summary>
        /// Writes a dark red "[Error]" line for the given kind, with an optional detail after the
        /// fixed text.
        /// </summary>
        internal void ErrorOutputMessage(ErrorMessage errorMessage, string message = null)
        {
            string generatedErrorMessage;
            switch (errorMessage)
            {
                case ErrorMessage.InvalidPrivateKey:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid Private Key.";
                    break;
                case ErrorMessage.ErrorConnection:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Error occurred while making Connection.";
                    break;
                case ErrorMessage.InvalidActiveDirectoryObject:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid Active Directory Object.";
                    break;
                case ErrorMessage.DirectoryServicesReferralError:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Directory Services Referral Error.";
                    break;
                case ErrorMessage.OrganizationNotFound:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Organization not Found on the EvtaVo Platform.";
                    break;
                case ErrorMessage.PublicKeyAlreadyExist:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Public Key Already Exist.";
                    break;
                case ErrorMessage.InvalidAuthorizationAttributes:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid Authorization Attributes.";
                    break;
                case ErrorMessage.ExpiredAccessToken:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Expired Access Token.";
                    break;
                case ErrorMessage.OrganizationDeactivated:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Organization Found Deactivated.";
                    break;
                case ErrorMessage.InvalidPublicKey:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid Public Key Format.";
                    break;
                case ErrorMessage.IncorrectPublicKey:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Incorrect Public Key.";
                    break;
                case ErrorMessage.InvalidConfiguration:
                    // This text contains a newline, so it spans two console lines with the command
                    // on its own line. A detail, when given, is appended after the command on that
                    // second line.
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid Configuration File." +
                                            $"  Please re-generate the configuration file using the following command:" +
                                            $"\nxtractor config init";
                    break;
                case ErrorMessage.InvalidCsvFile:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Invalid CSV File.";
                    break;
                case ErrorMessage.FileNotFound:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> File Not Found.";
                    break;
                case ErrorMessage.PublicKeyNotFound:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Public Key not Found on the EvtaVo Platform.";
                    break;
                case ErrorMessage.UnauthorizedAccess:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> User doesn't have the required permission to access the file";
                    break;
                // Unlisted values fall back to a generic error text, so the line is never empty.
                default:
                    generatedErrorMessage = $"[Error] {DateTime.Now} --> Error Occurred.";
                    break;
            }
            // Errors and failures share this colour, so only the "[Error]" or "[Failure]" tag
            // tells them apart on screen.
            Console.ForegroundColor = ConsoleColor.DarkRed;
            Console.WriteLine(message == null ? $"{generatedErrorMessage}" : $"{generatedErrorMessage} | {message}");
            Console.ResetColor();
        }
        /// <summary>
        /// Writes a dark red "[Failure]" line for a per-user problem, with an optional detail such
        /// as the user's name.
        /// </summary>
        internal void FailureOutputMessage(FailureMessage failureMessage, string message = null)
        {
            string generatedFailureMessage;
            switch (failureMessage)
            {
                case FailureMessage.EmployeeIdNotFound:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> User Identifier not Found.";
                    break;
                case FailureMessage.EmployeeAlreadyExists:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> User already Exists.";
                    break;
                case FailureMessage.EmployeeAttributesNotFound:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> User Attributes not Found.";
                    break;
                case FailureMessage.EmployeeAlreadyActivated:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> User already found Activated.";
                    break;
                case FailureMessage.EmployeeFoundDeactivated:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> User found Deactivated.";
                    break;
                case FailureMessage.InvalidEmployeeSignature:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> Invalid Employee Signature.";
                    break;
                // Unlisted values fall back to a generic failure text.
                default:
                    generatedFailureMessage = $"[Failure] {DateTime.Now} --> Failure Occurred.";
                    break;
            }
            Console.ForegroundColor = ConsoleColor.DarkRed;
            Console.WriteLine(message == null ? $"{generatedFailureMessage}" : $"{generatedFailureMessage} | {message}");
            // Resets the colour so later output is not left dark red.
            Console.ResetColor();
        }
    }
}
