/*
 * Builds the parts one sync command needs from a configuration file, then runs that command. The
 * constructor reads the source type first and parses the matching typed configuration. It creates
 * one logger and one console writer, shared by the source module and the HTTP client, and picks
 * the source module. Each employee command pulls users from the source module and hands them to
 * the HTTP client. The source module is built in the constructor, so even commands that never use
 * it, such as uploading a key, first go through source setup; for Active Directory this includes
 * the directory existence check.
 */
using System;
using System.Collections.Generic;
using Xtractor.DataModels;
using Xtractor.Logging;
using Xtractor.Network.HttpClient;
using Xtractor.Sync.SourceModules;
using Xtractor.Configuration;
using Xtractor.DataModels.SourceAttributesModel;
using Xtractor.Utils;

namespace Xtractor.Sync
{
    class XtractorSync
    {
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;
        private readonly XtractorHttpClient _httpClient;
        private readonly ISourceModule _sourceModule;

        /// <summary>
        /// manualSource only changes which module is created. The configuration is still parsed by
        /// source type, because it supplies the authorization values and server name.
        /// </summary>
        public XtractorSync(string configFilePath, bool manualSource)
        {
            string sourceType = new GetSourceType(configFilePath).SourceType;
            AuthorizationAttributes authorizationAttributes;
            string serverName;

            // Lowercased, so values such as "AD" or "Csv" match.
            switch (sourceType.ToLower())
            {
                case "ad":
                case "activedirectory":
                    ParseConfiguration<ActiveDirectorySourceAttributes> parseActiveDirectoryConfiguration
                        = new ParseConfiguration<ActiveDirectorySourceAttributes>(configFilePath);

                    authorizationAttributes = parseActiveDirectoryConfiguration.AuthorizationAttributes;
                    serverName = parseActiveDirectoryConfiguration.ServerName;

                    _xtractorLogMessage = new XtractorLogMessage();
                    _generateConsoleMessage = new GenerateConsoleMessage();

                    if (manualSource)
                        _sourceModule = new ManualSourceModule(_xtractorLogMessage, _generateConsoleMessage);
                    else
                        _sourceModule = new ActiveDirectoryModule(parseActiveDirectoryConfiguration.SourceAttributes,
                            _xtractorLogMessage, _generateConsoleMessage);
                    break;
                case "aad":
                case "azureactivedirectory":
                    // Thrown before any logger, module or client is created.
                    throw new NotImplementedException(
                        $"Source Type for Azure ActiveDirectory not Implemented. Please Check the sourceArgument."
                    );
                case "csv":
                    ParseConfiguration<CsvSourceAttributes> parseCsvConfiguration
                        = new ParseConfiguration<CsvSourceAttributes>(configFilePath);

                    authorizationAttributes = parseCsvConfiguration.AuthorizationAttributes;
                    serverName = parseCsvConfiguration.ServerName;

                    _xtractorLogMessage = new XtractorLogMessage();
                    _generateConsoleMessage = new GenerateConsoleMessage();

                    // For both source types a manual source replaces the directory or CSV module
                    // but keeps that type's configuration.
                    if (manualSource)
                        _sourceModule = new ManualSourceModule(_xtractorLogMessage, _generateConsoleMessage);
                    else
                        _sourceModule = new CsvModule(parseCsvConfiguration.SourceAttributes, _xtractorLogMessage, _generateConsoleMessage);
                    break;
                default:
                    throw new NotImplementedException(
                        $"Source Type not Implemented. Please Check the sourceArgument."
                    );
            }

            // Reached only from the "ad"/"activedirectory" and "csv" branches; the other branches
            // throw. Both locals are therefore assigned here.
            _httpClient = new XtractorHttpClient(authorizationAttributes, _xtractorLogMessage, _generateConsoleMessage, serverName);
        }
        
        /// <summary>
        /// The organization datasets are fetched before the source is read, so a server failure
        /// there stops the command before any directory or file query.
        /// </summary>
        internal void AddEmployee()
        {
            List<Datasets> listDataset = _httpClient.GetOrganizationDataSets();
            List<Dictionary<string, string>> listEmployeeData = _sourceModule.GetEmployeesDataList();

            // The extracted records are printed before anything is sent to the server.
            _sourceModule.ShowEmployeeData(listEmployeeData);
            _httpClient.AddEmployee(listDataset, listEmployeeData);
        }
        internal void UpdateEmployee()
        {
            List<Datasets> listDataset = _httpClient.GetOrganizationDataSets();
            List<Dictionary<string, string>> listEmployeeData = _sourceModule.GetEmployeesDataList();

            _sourceModule.ShowEmployeeData(listEmployeeData);
            _httpClient.UpdateEmployee(listDataset, listEmployeeData);
        }
        /// <summary>
        /// The status, activate and deactivate commands need only corporate emails, so they use the
        /// lighter email-list query.
        /// </summary>
        internal void GetStatusEmployee()
        {
            List<string> listEmail = _sourceModule.GetEmployeeCorporateEmailList();
            _httpClient.GetEmployeeStatus(listEmail);
        }
        internal void ActivateEmployee()
        {
            List<string> listEmail = _sourceModule.GetEmployeeCorporateEmailList();
            _httpClient.ActivateEmployee(listEmail);
        }
        internal void DeactivateEmployee()
        {
            List<string> listEmail = _sourceModule.GetEmployeeCorporateEmailList();
            _httpClient.DeactivateEmployee(listEmail);
        }
        /// <summary>
        /// Does not use the source module; only the HTTP client reads the key file.
        /// </summary>
        internal void UploadPublicKey(string publicKeyPath)
        {
            _httpClient.UploadPublicKey(publicKeyPath);
        }
        internal void FetchCsvTemplate(string csvFilePath)
        {
            _httpClient.FetchCsvTemplate(csvFilePath);
        }
    }
}
