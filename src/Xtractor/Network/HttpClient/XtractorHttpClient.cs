/*
 * Wraps one HttpClient for an organization REST API at apiBaseUrl and sends the organization id
 * and access token as default headers on every request it makes. The constructor checks the key
 * file and token length, loads the EC private key, sets the headers and then verifies the
 * credentials with the server, throwing if any step fails. Each employee operation turns a
 * corporate email into an employee id with GenerateEmployeeId and calls a per-employee endpoint;
 * adding and updating also sign each dataset's formatted employee fields with the private key.
 * Every call blocks on the async HTTP methods, and outcomes go both to the log and to the console.
 * The dataset list that AddEmployee and UpdateEmployee take is the kind GetOrganizationDataSets
 * returns, so that call normally comes first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Org.BouncyCastle.Crypto.Parameters;
using Xtractor.Cryptography;
using Xtractor.DataModels;
using Xtractor.Logging;
using Xtractor.Utils;
using File = System.IO.File;

namespace Xtractor.Network.HttpClient
{
    /// <summary>
    /// Holds a fixed identity (organization id, token, private key) for its whole lifetime; all
    /// fields are readonly and set in the constructor.
    /// </summary>
    internal class XtractorHttpClient
    {
        private readonly string _orgId;
        private readonly string _accessToken;
        private readonly string _apiBaseUrl;
        /// <summary>
        /// Set only on the constructor's success path, so any constructed instance has a key for
        /// ECDSASign in UploadPublicKey, AddEmployee and UpdateEmployee.
        /// </summary>
        private readonly ECPrivateKeyParameters _ecPrivateKey;
        /// <summary>
        /// Created per instance; the credential headers added in the constructor sit on its
        /// DefaultRequestHeaders and so ride along with every request below.
        /// </summary>
        private readonly System.Net.Http.HttpClient _httpClient;
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;
        private readonly XtractorCryptography _xtractorCryptography;

        /// <summary>
        /// Order matters: the key and token are checked locally first, headers are attached next,
        /// and only then is the server asked to verify, so the verify request already carries the
        /// headers.
        /// </summary>
        internal XtractorHttpClient(AuthorizationAttributes authorizationAttributes,
            XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage, string apiBaseUrl)
        {
            _orgId = authorizationAttributes.OrganizationId;
            _accessToken = authorizationAttributes.AccessToken;
            _apiBaseUrl = apiBaseUrl;
            _httpClient = new System.Net.Http.HttpClient();
            _xtractorLogMessage = xtractorLogMessage;
            _generateConsoleMessage = generateConsoleMessage;
            _xtractorCryptography = new XtractorCryptography(_xtractorLogMessage, _generateConsoleMessage);

            // Both conditions must hold: the key file must exist and the token must be exactly 43
            // characters long; otherwise no request is sent and InvalidAuthorizationAttributes is
            // thrown.
            if (File.Exists(authorizationAttributes.PrivateKeyLocation)
                && authorizationAttributes.AccessToken.Length == 43)
            {
                // Parsing happens before any network call, so a malformed key file fails here
                // rather than on the first signing.
                _ecPrivateKey = _xtractorCryptography.ParsePrivateKey(authorizationAttributes.PrivateKeyLocation);
                _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.PrivateKeyFound);
            }
            else
            {
                throw new InvalidAuthorizationAttributes("Check the Authorization Values.");
            }

            _httpClient.DefaultRequestHeaders.Add("Organization-Id", _orgId);
            _httpClient.DefaultRequestHeaders.Add("Access-Token", _accessToken);

            // VerifyAuthorizationAttributes either returns true or throws, so this branch runs
            // whenever it returns; a failed check leaves the constructor by exception and no
            // instance is produced.
            if (VerifyAuthorizationAttributes())
            {
                _xtractorLogMessage.SuccessLog(SuccessMessage.ValidatedAuthorizationAttributes);
                _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.ValidatedAuthorizationAttributes);
            }
        }

        /// <summary>
        /// Posts the id and token in the body and turns the server's answer into a specific
        /// exception type; it never returns false.
        /// </summary>
        private bool VerifyAuthorizationAttributes()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.ValidatingAuthorizationAttributes);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.ValidatingAuthorizationAttributes);

            // The same two values as the default headers, repeated as JSON fields, e.g.
            // {"organization_id":"...","access_token":"..."}.
            var requestData = new Dictionary<string, string>
            {
                { "organization_id", _orgId }, { "access_token", _accessToken }
            };

            var requestDataSerialized = JsonSerializer.Serialize(requestData);

            var httpContent = new StringContent(requestDataSerialized, Encoding.UTF8, "application/json");

            // GetAwaiter().GetResult() blocks the caller and rethrows the original exception (such
            // as HttpRequestException for a network failure), not an AggregateException.
            var httpResponseMessage = _httpClient
                .PostAsync(_apiBaseUrl + "/api/v1/organizations/verify-access-token", httpContent)
                .GetAwaiter().GetResult();

            // Any 2xx status counts as verified; the body is not read.
            if (httpResponseMessage.IsSuccessStatusCode) return true;

            // Only a 401 body is parsed for a reason; every other non-success status skips to the
            // generic connection error at the end.
            if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
            {
                var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                // The server's user_error text is matched exactly and case-sensitively; a body of
                // JSON null or a missing field gives null and lands in default, and a body that is
                // not JSON makes Deserialize throw JsonException first.
                switch (httpFailureResponse?.UserError)
                {
                    case "Organization Not Found":
                        throw new OrganizationNotFound("Check the Following Value: Organization-Id.");

                    case "Organization id or access Token is invalid":
                        throw new InvalidAuthorizationAttributes(
                            "Check the Following Value: Access-Token ,Organization-Id");

                    case "Organization account is deactivated":
                        throw new OrganizationDeactivated("Check the Following Value: Organization-Id.");

                    case "Organization ID or access Token is invalid or expired":
                        throw new ExpiredAccessToken("Check the Following Value: Access-Token.");

                    default:
                        throw new HttpRequestException("Something went wrong.");
                }
            }

            // Reached for any non-2xx, non-401 status, e.g. 500 or 404.
            throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
        }


        /// <summary>
        /// Sends contact details for an employee who has just been added; AddEmployee calls it only
        /// after a successful add. The dictionary must hold the keys Full Name, Personal Email,
        /// Corporate Email and Phone Number, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void MailEmployee(Dictionary<string, string> employeeDictionary)
        {
            // The id comes from the organization id and corporate email, so the same pair always
            // addresses the same employee path.
            var employeeId = _xtractorCryptography.GenerateEmployeeId(_orgId, employeeDictionary["Corporate Email"]);

            // The nested dictionary serializes as a JSON object under primary_dataset, keyed by
            // the same column names as the input.
            var requestData = new Dictionary<string, object>
            {
                { "organization_id", _orgId },
                {
                    "primary_dataset", new Dictionary<string, string>
                    {
                        { "Full Name", employeeDictionary["Full Name"] },
                        { "Personal Email", employeeDictionary["Personal Email"] },
                        { "Corporate Email", employeeDictionary["Corporate Email"] },
                        { "Phone Number", employeeDictionary["Phone Number"] }
                    }
                }
            };

            var requestDataSerialized = JsonSerializer.Serialize(requestData);
            var httpContent = new StringContent(requestDataSerialized, Encoding.UTF8, "application/json");

            var httpResponseMessage = _httpClient
                .PostAsync($"{_apiBaseUrl}/api/v1/organizations/employees/{employeeId}/profile/email-details",
                    httpContent)
                .GetAwaiter().GetResult();


            // Statuses other than 2xx and 400 fall through both branches, so such a response is
            // neither logged nor thrown.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                _xtractorLogMessage.SuccessLog(SuccessMessage.MailEmployee,
                    "Corporate Email: " + employeeDictionary["Corporate Email"]);

                _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.MailEmployee,
                    "Corporate Email: " + employeeDictionary["Corporate Email"]);
            }
            else if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
            {
                var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                // Organization-level reasons throw and stop the caller's loop; employee-level
                // reasons are only logged, so AddEmployee continues with the next employee.
                switch (httpFailureResponse?.UserError)
                {
                    case "Organization not Found":
                        throw new OrganizationNotFound("Check the Following Value: Organization-Id.");

                    case "Organization public key not found":
                        throw new PublicKeyNotFound("Please upload Organization Public Key.");

                    case "Employee Account not found":
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");

                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeIdNotFound,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");
                        break;

                    case "Your profile is deactivated":
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeFoundDeactivated,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");

                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeFoundDeactivated,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");

                        break;

                    case "Signature does not match":
                        _xtractorLogMessage.FailureLog(FailureMessage.InvalidEmployeeSignature,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");

                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.InvalidEmployeeSignature,
                            $"Employee Account [{employeeDictionary["Corporate Email"]}]");
                        break;
                    // An unrecognized 400 reason is written to the log only, not to the console.
                    default:
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                            "Something went wrong. Please try again.");
                        break;
                }
            }
        }
        /// <summary>
        /// Registers the organization's public key by sending the key text with a short string and
        /// its signature made with the loaded private key, so the server receives a matching pair
        /// in one request.
        /// </summary>
        internal void UploadPublicKey(string publicKeyPath)
        {
            _xtractorLogMessage.DebugLog(DebugMessage.UploadingPublicKey, "Public Key Location: " + publicKeyPath);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.UploadingPublicKey,
                "Public Key Location: " + publicKeyPath);

            var stringContent = "hello";
            // Reads the whole file as text and sends it unchanged; a missing path throws from
            // File.ReadAllText before any request is made.
            var publicKeyString = File.ReadAllText(publicKeyPath);
            // The signature covers exactly the string placed in the data field, so those two
            // values must stay in step.
            var signedStringContent = _xtractorCryptography.ECDSASign(stringContent, _ecPrivateKey);

            var requestData = new Dictionary<string, string>
            {
                { "public_key", publicKeyString }, { "data", stringContent }, { "signature", signedStringContent }
            };

            var requestDataSerialized = JsonSerializer.Serialize(requestData);
            var httpContent = new StringContent(requestDataSerialized, Encoding.UTF8, "application/json");

            var httpResponseMessage = _httpClient
                .PostAsync(_apiBaseUrl + "/api/v1/organizations/publickey", httpContent)
                .GetAwaiter().GetResult();

            // On success the method returns early, which keeps it away from the unconditional
            // throw at the end.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                _xtractorLogMessage.SuccessLog(SuccessMessage.UploadedPublicKey,
                    "Public Key Location: " + publicKeyPath);
                _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.UploadedPublicKey,
                    "Public Key Location: " + publicKeyPath);
                return;
            }

            // A 400 whose reason matches neither case leaves the switch and reaches the generic
            // throw below.
            if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
            {
                var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                switch (httpFailureResponse?.UserError)
                {
                    case "invalid public key format":
                        throw new InvalidPublicKey($"Public Key Location: {publicKeyPath}");

                    case "invalid public key. Unable to verify the data":
                        throw new IncorrectPublicKey($"Public Key Location: {publicKeyPath}");
                }
            }
            else if (httpResponseMessage.StatusCode == (HttpStatusCode) 422)
            {
                throw new PublicKeyAlreadyExist($"Public Key Location: {publicKeyPath}");
            }

            throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
        }

        /// <summary>
        /// Fetches the organization's dataset definitions, which AddEmployee and UpdateEmployee use
        /// to decide what to sign for each employee.
        /// </summary>
        internal List<Datasets> GetOrganizationDataSets()
        {
            // Reuses the credential-validation debug message for this request.
            _xtractorLogMessage.DebugLog(DebugMessage.ValidatingAuthorizationAttributes);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.ValidatingAuthorizationAttributes);

            var httpResponseMessage = _httpClient
                .GetAsync($"{_apiBaseUrl}/api/v1/organizations/datasets/")
                .GetAwaiter().GetResult();

            // Failure handling mirrors VerifyAuthorizationAttributes: 401 reasons map to typed
            // exceptions and any other failure becomes the generic connection error.
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                    var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                    switch (httpFailureResponse?.UserError)
                    {
                        case "Organization Not Found":
                            throw new OrganizationNotFound("Check the Following Value: Organization-Id.");

                        case "Organization id or access Token is invalid":
                            throw new InvalidAuthorizationAttributes(
                                "Check the Following Value: Access-Token ,Organization-ID");
                        case "Organization account is deactivated":
                            throw new OrganizationDeactivated("Check the Following Value: Organization-Id.");

                        case "Organization ID or access Token is invalid or expired":
                            throw new ExpiredAccessToken("Check the Following Value: Access-Token");

                        default:
                            throw new HttpRequestException("Something went wrong.");
                    }
                }
                throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
            }

            // Success is logged before the body is parsed, so a body that does not parse throws
            // JsonException after the success message is already out.
            _xtractorLogMessage.SuccessLog(SuccessMessage.FoundOrganizationDataSet);
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.FoundOrganizationDataSet);

            var datasetsContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
            var httpSuccessResponse =
                JsonSerializer.Deserialize<HttpSuccessResponse<OrganizationDataset>>(datasetsContent);

            // Returns null when the body is JSON null; otherwise the Datasets list from the Data
            // wrapper.
            return httpSuccessResponse?.Data.Datasets;
        }
        /// <summary>
        /// Queries each email's status one at a time in list order; an empty list sends nothing.
        /// </summary>
        internal void GetEmployeeStatus(List<string> corporateMailList)
        {
            foreach (var corporateEmail in corporateMailList)
            {
                _xtractorLogMessage.DebugLog(DebugMessage.GettingEmployeeStatus, corporateEmail);

                // Each email is turned into the same employee id the add and update calls use.
                var empID = _xtractorCryptography.GenerateEmployeeId(_orgId, corporateEmail);
                // The POST carries no body; the employee id in the path identifies the target.
                var httpResponseMessage = _httpClient
                    .PostAsync($"{_apiBaseUrl}/api/v1/organizations/employees/{empID}/profile/status", null)
                    .GetAwaiter().GetResult();

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    // 400 and 500 are both reported as an unknown employee id and the loop
                    // continues; any other failure throws and the remaining emails are not
                    // queried.
                    if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest ||
                        httpResponseMessage.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                            "Corporate Email: " + corporateEmail);

                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeIdNotFound,
                            "Corporate Email: " + corporateEmail);
                    }
                    else
                    {
                        throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
                    }
                }
                else
                {
                    var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                    var httpSuccessResponse =
                        JsonSerializer.Deserialize<HttpSuccessResponse<EmployeeStatusData>>(responseContent);
                    // IsActive chooses between the active and inactive messages, and OsmStatus is
                    // added to the detail text; a JSON null body would make Data access throw
                    // NullReferenceException.
                    _xtractorLogMessage.SuccessLog(
                        httpSuccessResponse.Data.IsActive
                            ? SuccessMessage.StatusActiveEmployee
                            : SuccessMessage.StatusInactiveEmployee,
                        $"Corporate Email: {corporateEmail} , VELDEZO Profile : {httpSuccessResponse.Data.OsmStatus}");
                    _generateConsoleMessage.SuccessOutputMessage(
                        httpSuccessResponse.Data.IsActive
                            ? SuccessMessage.StatusActiveEmployee
                            : SuccessMessage.StatusInactiveEmployee,
                        $"Corporate Email: {corporateEmail} , VELDEZO Profile : {httpSuccessResponse.Data.OsmStatus}");
                }
            }
        }
        /// <summary>
        /// Activates each email in turn; a per-employee 400 is logged and skipped, while any other
        /// failure throws out of the method and leaves later emails untouched.
        /// </summary>
        internal void ActivateEmployee(List<string> corporateEmailList)
        {
            foreach (var corporateEmail in corporateEmailList)
            {
                _xtractorLogMessage.DebugLog(DebugMessage.ActivatingEmployees, corporateEmail);
                _generateConsoleMessage.DebugOutputMessage(DebugMessage.ActivatingEmployees,
                    "Corporate Email: " + corporateEmail);

                var empID = _xtractorCryptography.GenerateEmployeeId(_orgId, corporateEmail);

                var httpResponseMessage = _httpClient
                    .PostAsync($"{_apiBaseUrl}/api/v1/organizations/employees/{empID}/profile/activate", null)
                    .GetAwaiter().GetResult();

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    // The body is read and parsed for every failure before the status is checked,
                    // so a non-JSON error body (e.g. an HTML 502 page) throws JsonException
                    // instead of the connection error.
                    var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                    var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                    if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // A 400 with a reason other than these two cases is silently skipped:
                        // nothing is logged and the loop moves on.
                        switch (httpFailureResponse?.UserError)
                        {
                            case "emp_id does not exists":
                                _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                                    "Corporate Email: " + corporateEmail);

                                _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeIdNotFound,
                                    "Corporate Email: " + corporateEmail);
                                break;

                            case "Employee profile was already activated":
                                _xtractorLogMessage.FailureLog(FailureMessage.EmployeeAlreadyActivated,
                                    "Corporate Email: " + corporateEmail);

                                _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeAlreadyActivated,
                                    "Corporate Email: " + corporateEmail);
                                break;
                        }
                    }
                    else
                    {
                        throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
                    }
                }
                else
                {
                    _xtractorLogMessage.SuccessLog(SuccessMessage.ActivateEmployee,
                        "Corporate Email: " + corporateEmail);

                    _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.ActivateEmployee,
                        "Corporate Email: " + corporateEmail);
                }
            }
        }
        /// <summary>
        /// Same flow as ActivateEmployee, but the whole loop sits in a try, so an
        /// HttpRequestException for any email is logged and printed instead of thrown, and the
        /// remaining emails are not processed.
        /// </summary>
        internal void DeactivateEmployee(List<string> corporateEmailList)
        {
            try
            {
                foreach (var corporateEmail in corporateEmailList)
                {
                    _xtractorLogMessage.DebugLog(DebugMessage.DeactivatingEmployees, "Corporate Email: " +
                                                                                     corporateEmail);

                    _generateConsoleMessage.DebugOutputMessage(DebugMessage.DeactivatingEmployees,
                        "Corporate Email: " + corporateEmail);

                    var empID = _xtractorCryptography.GenerateEmployeeId(_orgId, corporateEmail);

                    var httpResponseMessage = _httpClient
                        .PostAsync($"{_apiBaseUrl}/api/v1/organizations/employees/{empID}/profile/deactivate", null)
                        .GetAwaiter().GetResult();

                    // Unlike ActivateEmployee, the body is parsed only for 400, so other error
                    // bodies never reach the JSON parser.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;
                            var httpFailureResponse = JsonSerializer.Deserialize<HttpFailureResponse>(responseContent);

                            switch (httpFailureResponse?.UserError)
                            {
                                case "emp_id does not exists":
                                    _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                                        "Corporate Email: " + corporateEmail);

                                    _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeIdNotFound,
                                        "Corporate Email: " + corporateEmail);
                                    break;

                                // An already-deactivated profile is reported with the same message
                                // used for a deactivated employee in MailEmployee.
                                case "Employee profile was already deactivated":
                                    _xtractorLogMessage.FailureLog(FailureMessage.EmployeeFoundDeactivated,
                                        "Corporate Email: " + corporateEmail);

                                    _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeFoundDeactivated,
                                        "Corporate Email: " + corporateEmail);
                                    break;
                            }
                        }
                        else
                        {
                            throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
                        }
                    }
                    else
                    {
                        _xtractorLogMessage.SuccessLog(SuccessMessage.DeactivateEmployee,
                            "Corporate Email: " + corporateEmail);

                        _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.DeactivateEmployee,
                            "Corporate Email: " + corporateEmail);
                    }
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                _xtractorLogMessage.ErrorLog(ErrorMessage.ErrorConnection, httpRequestException.Message);
                _generateConsoleMessage.ErrorOutputMessage(ErrorMessage.ErrorConnection, httpRequestException.Message);
            }
        }
        /// <summary>
        /// Adds each employee with one signature per organization dataset, then mails contact
        /// details on success. With two datasets A and B, the request holds signatures
        /// [{dataset_id: A.PublicId, signed_data: sign(A.Format(emp))}, {dataset_id: B.PublicId,
        /// ...}], in dataset list order.
        /// </summary>
        internal void AddEmployee(List<Datasets> organizationDatasetsList,
            List<Dictionary<string, string>> employeeDataDictionaryList)
        {
            foreach (var employeeDictionary in employeeDataDictionaryList)
            {
                _xtractorLogMessage.DebugLog(DebugMessage.AddingEmployees, employeeDictionary["Corporate Email"]);
                _generateConsoleMessage.DebugOutputMessage(DebugMessage.AddingEmployees,
                    employeeDictionary["Corporate Email"]);

                // Rebuilt for each employee, so signatures never carry over between employees; an
                // empty dataset list sends an empty signatures array.
                var signaturesList = new List<Dictionary<string, string>>();
                foreach (var organizationDataset in organizationDatasetsList)
                {
                    // Format turns the employee's columns into the exact string for this dataset,
                    // and that string is what gets signed.
                    var formattedContent = organizationDataset.Format(employeeDictionary);
                    var signedFormattedContent = _xtractorCryptography.ECDSASign(formattedContent, _ecPrivateKey);
                    signaturesList.Add(new Dictionary<string, string>
                    {
                        { "dataset_id", organizationDataset.PublicId }, { "signed_data", signedFormattedContent }
                    });
                }

                var empID = _xtractorCryptography.GenerateEmployeeId(_orgId, employeeDictionary["Corporate Email"]);

                // The body holds only the derived id and signatures; the raw employee values are
                // sent later and only by MailEmployee.
                var requestData = new Dictionary<string, object> { { "emp_id", empID }, { "signatures", signaturesList } };

                var requestDataSerialized = JsonSerializer.Serialize(requestData);

                var httpContent = new StringContent(requestDataSerialized, Encoding.UTF8, "application/json");

                var httpResponseMessage = _httpClient
                    .PostAsync($"{_apiBaseUrl}/api/v1/organizations/employees/", httpContent)
                    .GetAwaiter().GetResult();

                if (!httpResponseMessage.IsSuccessStatusCode)
                {
                    // Every 400 is reported as an existing employee, whatever reason the server
                    // gives; the body is not read.
                    if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                    {
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeAlreadyExists,
                            employeeDictionary["Corporate Email"]);

                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeAlreadyExists,
                            employeeDictionary["Corporate Email"]);
                    }
                    else
                    {
                        throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
                    }
                }
                else
                {
                    _xtractorLogMessage.SuccessLog(SuccessMessage.AddEmployee,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);

                    _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.AddEmployee,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);

                    // Runs only after a successful add, so its request targets an employee id the
                    // server has just accepted; its own failures can throw and stop the loop.
                    MailEmployee(employeeDictionary);
                }
            }
        }
        /// <summary>
        /// Re-signs every dataset for each employee and replaces the stored signatures with a
        /// PATCH. Because the id is derived from the corporate email, a changed email addresses a
        /// different employee rather than updating the old one.
        /// </summary>
        internal void UpdateEmployee(List<Datasets> organizationDatasetsList,
            List<Dictionary<string, string>> employeeDataDictionaryList)
        {
            foreach (var employeeDictionary in employeeDataDictionaryList)
            {
                _xtractorLogMessage.DebugLog(DebugMessage.UpdatingEmployees, employeeDictionary["Corporate Email"]);

                var signaturesList = new List<Dictionary<string, string>>();
                foreach (var organizationDataset in organizationDatasetsList)
                {
                    var formattedContent = organizationDataset.Format(employeeDictionary);
                    var signedFormattedContent = _xtractorCryptography.ECDSASign(formattedContent, _ecPrivateKey);

                    signaturesList.Add(new Dictionary<string, string>
                    {
                        { "dataset_id", organizationDataset.PublicId }, { "signed_data", signedFormattedContent }
                    });
                }

                var empID = _xtractorCryptography.GenerateEmployeeId(_orgId, employeeDictionary["Corporate Email"]);

                // Unlike AddEmployee, the id travels in the URL path, so the body carries only the
                // signatures.
                var requestData = new Dictionary<string, object> { { "signatures", signaturesList } };
                var requestDataSerialized = JsonSerializer.Serialize(requestData);

                // The request is built by hand with the PATCH method and sent through SendAsync,
                // so it still picks up the client's default credential headers.
                var httpRequestMessage = new HttpRequestMessage(
                    new HttpMethod("PATCH"),
                    new Uri($"{_apiBaseUrl}/api/v1/organizations/employees/{empID}")
                );
                httpRequestMessage.Content = new StringContent(requestDataSerialized, Encoding.UTF8, "application/json");

                var httpResponseMessage = _httpClient
                    .SendAsync(httpRequestMessage).GetAwaiter().GetResult();

                // The body is read before the status is checked, for success and failure alike.
                var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;

                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // The success body must parse as an OrganizationDataset response, or
                    // JsonException is thrown before the update is logged.
                    var httpSuccessResponse =
                        JsonSerializer
                            .Deserialize<HttpSuccessResponse<OrganizationDataset>>(responseContent);

                    _xtractorLogMessage.SuccessLog(SuccessMessage.UpdateEmployee,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);
                    _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.UpdateEmployee,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);
                }
                else if (httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    _xtractorLogMessage.FailureLog(FailureMessage.EmployeeIdNotFound,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);
                    _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeIdNotFound,
                        "Corporate Email: " + employeeDictionary["Corporate Email"]);
                }
                else
                {
                    throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");
                }
            }
        }

        /// <summary>
        /// Downloads the CSV template and writes the response text to the given path;
        /// File.WriteAllText overwrites any existing file there.
        /// </summary>
        internal void FetchCsvTemplate(string csvFileTemplatePath)
        {
            var httpResponseMessage = _httpClient
                .GetAsync($"{_apiBaseUrl}/api/v1/organizations/datasets/csv-template")
                .GetAwaiter().GetResult();

            // Any non-2xx status throws before anything is written, so an earlier file at the path
            // is left as it was.
            if (!httpResponseMessage.IsSuccessStatusCode)
                throw new HttpRequestException($"Error occurred while connecting to {_apiBaseUrl}.");

            var responseContent = httpResponseMessage.Content.ReadAsStringAsync().Result;

            File.WriteAllText(csvFileTemplatePath, responseContent);

            _xtractorLogMessage.SuccessLog(SuccessMessage.FetchCsvTemplate,
                "Fetched CSV Template saved at " + csvFileTemplatePath);

            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.FetchCsvTemplate,
                "Fetched CSV Template saved at " + csvFileTemplatePath);
        }
    }
}
