/*
 * Runs an interactive console setup and writes the answers as a camelCase YAML configuration file.
 * It asks for the server address, credentials and key handling, then for a data source. The
 * constructor does all the work in a fixed order: it collects authorization values, builds the
 * HTTP client from them, may upload the public key, then calls one of two builders. The builders
 * read the serverName and _authorizationAttributes fields, and the CSV builder also uses the
 * client. The constructor writes the returned YAML to disk, replacing any file of that name, then
 * logs and prints success.
 */
#nullable enable
using System;
using Xtractor.Cryptography;
using Xtractor.DataModels;
using Xtractor.DataModels.SourceAttributesModel;
using Xtractor.Logging;
using Xtractor.Network.HttpClient;
using Xtractor.Utils;
using McMaster.Extensions.CommandLineUtils;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using System.Collections.Generic;
using System.IO;

namespace Xtractor.Configuration
{
    public class InitializeConfiguration
    {
        /// <summary>
        /// Prompted once in the constructor, handed to the HTTP client, and copied into every
        /// generated configuration as ServerName.
        /// </summary>
        private string serverName;
        /// <summary>
        /// Shared by the HTTP client and both builders, so the same token, organization and private
        /// key path reach the server calls and the YAML.
        /// </summary>
        private readonly AuthorizationAttributes _authorizationAttributes;
        
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;
        private readonly XtractorHttpClient _xtractorHttpClient;
        
        public InitializeConfiguration(string fileName)
        {
            // Null or empty names fall back to xtractor.config, the same name the other commands
            // read when no -f option is given.
            fileName = String.IsNullOrEmpty(fileName) ? "xtractor.config" : fileName;
            serverName = Prompt.GetString($"Provide the EvtaVo Server Address.","https://staging.evtavo.example");

            _generateConsoleMessage = new GenerateConsoleMessage();
            _xtractorLogMessage = new XtractorLogMessage();
            
            // If GetPassword yields null, a placeholder token is stored instead and setup carries
            // on.
            var accessToken = Prompt.GetPassword("Access-Token:") ?? "<your-access-token>";
            var organizationId = Prompt.GetString("Organization Id:", "<your-organization-id>");
            var generateKey = Prompt.GetYesNo("Do you want to Generate Public/Private Key Pair ?",true);
            string? privateKeyLocation = null;
            string? publicKeyLocation = null;

            if (generateKey)
            {
               
                var organizationName = Prompt.GetString("Provide the Organization Name:");
                XtractorCryptography xtractorCryptography =
                    new XtractorCryptography(_xtractorLogMessage, _generateConsoleMessage);
                // The key pair is generated whatever name is entered. The file names below are set
                // only for a non-empty name, so an empty name leaves both locations null; for
                // example, org1 gives org1-private-key.pem and org1-public-key.pem.
                xtractorCryptography.GenerateOrganizationKeyPair(organizationName);
                if (!string.IsNullOrEmpty(organizationName))
                {
                    privateKeyLocation = organizationName+"-private-key"+".pem";
                    publicKeyLocation = organizationName+"-public-key"+".pem";
                }
            }
            else
            {
                // Without generation the user types existing paths; nothing here checks that they
                // exist.
                privateKeyLocation = Prompt.GetString("Provide the Path of the Private Key");
                publicKeyLocation = Prompt.GetString("Provide the Path of the Public Key");
            }

            // Only the private key path goes into the configuration; the public key path is used
            // solely for the optional upload below.
            _authorizationAttributes = new AuthorizationAttributes
            {
                AccessToken = accessToken,
                OrganizationId = organizationId,
                PrivateKeyLocation = privateKeyLocation
            };
            
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.InitializingConfiguration,"Configuration file : "+fileName);
           
            // Must be assigned before the source switch, because CSVConfiguration uses this client
            // to download the template.
            _xtractorHttpClient =
                new XtractorHttpClient(_authorizationAttributes, _xtractorLogMessage, _generateConsoleMessage,
                    serverName);
            
            bool uploadPublicKey = Prompt.GetYesNo("Do you want to Upload the Public Key on EvtaVo ?", false);
            if(uploadPublicKey==true)
            {
                // Receives publicKeyLocation as it stands, which is null when generation was
                // chosen with an empty organization name.
                _xtractorHttpClient.UploadPublicKey(publicKeyLocation);
            }

            // The number is cast straight to SourceType, so which source each answer selects
            // depends on that enum's numeric values; a number with no matching case reaches
            // default and throws.
            int consoleSelectedValue = Prompt.GetInt(
                "Select one of the Source (For Example:- Source: \n1. Active Directory\n2. Azure Active Directory\n3. GSuite\n4. CSV\nSpecify the Source[1,2,3,4]:",
                1, ConsoleColor.Blue);

            string? configurationString = null;

            switch ((SourceType) consoleSelectedValue)
            {
                case SourceType.ActiveDirectory:
                    configurationString = ActiveDirectoryConfiguration();
                    break;
                case SourceType.AzureActiveDirectory:
                    // These sources and any unmatched choice throw before File.WriteAllText, so no
                    // configuration file is created for them.
                    throw new NotImplementedException("Method for AzureAD Not Implemented");
                case SourceType.GSuite:
                    throw new NotImplementedException("Method for GSuite Not Implemented");
                case SourceType.Csv:
                    configurationString = CSVConfiguration();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // configurationString is set here, because every case that leaves it unassigned
            // throws.
            File.WriteAllText(fileName,configurationString);
            _xtractorLogMessage.SuccessLog(SuccessMessage.ConfigurationFileCreated,
                "Configuration file : " + fileName);
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.ConfigurationFileCreated,
                "Configuration file : " + fileName);
        }

        /// <summary>
        /// Builds the Active Directory configuration from prompts for domain and group DN, plus
        /// four mapping values that keep the directory attribute names below unless the user
        /// chooses to edit them. Auto sync is written as interval type, switched off, with interval
        /// 1. Serializing in camelCase turns SourceType into the sourceType key that GetSourceType
        /// later reads back.
        /// </summary>
        private string ActiveDirectoryConfiguration()
        {            
            var domain = Prompt.GetString("Provide the Domain Name:","<your-domain-name>");
                var userGroupDistinguishedName =
                    Prompt.GetString("Provide the DistinguishedName(DN) of Group:","<your-group-dn>");

                // Defaults used when mapping is declined; the prompts below offer the same values,
                // so pressing Enter keeps them.
                var fullName = "name";
                var corporateEmail = "userPrincipalName";
                var personalEmail = "mail";
                var phoneNumber = "telephoneNumber";
                bool attributesMapping =
                    Prompt.GetYesNo(
                        "Do you want configure the Mapping Attributes ? [Mapping Attributes helps the Users to map the required attributes to source specific attributes]", false);

                if (attributesMapping)
                {
                    fullName = Prompt.GetString("Name: ", "name");
                    corporateEmail = Prompt.GetString("Corporate Email: ", "userPrincipalName");
                    personalEmail = Prompt.GetString("Personal Email: ", "mail");
                    phoneNumber = Prompt.GetString("Phone Number: ", "telephoneNumber");
                }
                
            ActiveDirectorySourceAttributes activeDirectorySourceAttributes = new ActiveDirectorySourceAttributes
            {

                SourceSettings = new ActiveDirectorySourceSettings
                {
                    Domain = domain,
                    DistinguishedName = userGroupDistinguishedName
                },
                AutoSyncAttributes = new AutoSyncAttributes
                {
                    AutoSyncType = "interval",
                    AutoSyncOption = false,
                    Interval = 1
                },
                MappingAttributes = new Dictionary<string, MappingAttributes>()
                {
                    { "Primary", 
                        new MappingAttributes()
                        {
                            Name = fullName, 
                            CorporateEmail = corporateEmail, 
                            PersonalEmail = personalEmail, 
                            PhoneNumber = phoneNumber
                        } }
                }
            };

            // The string ActiveDirectory is what ends up under sourceType in the file.
            YamlConfiguration<ActiveDirectorySourceAttributes> yamlConfiguration =
                new YamlConfiguration<ActiveDirectorySourceAttributes>()
                {
                    ServerName = serverName,
                    AuthorizationAttributes = _authorizationAttributes,
                    SourceType = "ActiveDirectory",
                    SourceAttributes = activeDirectorySourceAttributes
                };
            
            var yamlSerializer = new SerializerBuilder().
                WithNamingConvention(CamelCaseNamingConvention.Instance).
                Build();
            var yaml = yamlSerializer.Serialize(yamlConfiguration);

            return yaml;
        }

        /// <summary>
        /// Builds the CSV configuration. Both branches ask for the file path with
        /// users_datasets.csv as default, and only the template branch then downloads the template
        /// to that path through the HTTP client. The mapping values are fixed bracketed labels, no
        /// auto sync section is set, and the file records the source type CSV.
        /// </summary>
        private string CSVConfiguration()
        {
            var csvFilePath = "users_datasets.csv";
            bool csvTemplate =
                Prompt.GetYesNo("Do you want to download the CSV Template file?",true);
            if (csvTemplate)
            {
                csvFilePath = Prompt.GetString("Provide the CSV file path.",csvFilePath);
                _xtractorHttpClient.FetchCsvTemplate(csvFilePath);
            }
            else
            {
                csvFilePath = Prompt.GetString("Provide the CSV file path.",csvFilePath);
            }
            CsvSourceAttributes csvSourceAttributes = new CsvSourceAttributes
            {
                SourceSettings = new CsvSourceSettings
                {
                    CSVFilePath = csvFilePath
                }, 
                MappingAttributes = new Dictionary<string, MappingAttributes>()
                {
                    { "Primary", 
                        new MappingAttributes()
                    {
                        Name = "[Primary] Full Name", 
                        CorporateEmail = "[Primary] Corporate Email", 
                        PersonalEmail = "[Primary] Personal Email", 
                        PhoneNumber = "[Primary] Phone Number"
                    } }
                }
            };

            YamlConfiguration<CsvSourceAttributes> yamlConfiguration =
                new YamlConfiguration<CsvSourceAttributes>()
                {
                    ServerName = serverName,
                    AuthorizationAttributes = _authorizationAttributes,
                    SourceType = "CSV",
                    SourceAttributes = csvSourceAttributes
                };
            
            var yamlSerializer = new SerializerBuilder().
                WithNamingConvention(CamelCaseNamingConvention.Instance).
                Build();
            var yaml = yamlSerializer.Serialize(yamlConfiguration);

            return yaml;
        }
    }
}
