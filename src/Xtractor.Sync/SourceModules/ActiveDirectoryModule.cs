/*
 * Reads employee records from an Active Directory domain over LDAP for the sync commands. The
 * constructor turns the configured domain and optional group distinguished name into an LDAP path
 * and a search filter, checks that the path exists and binds a DirectoryEntry to it. The two Get
 * methods then run that same filter with DirectorySearcher and build either a list of lowercase
 * corporate emails or a list of four-key employee dictionaries. A user missing a required
 * attribute is reported and skipped rather than ending the run. ShowEmployeeData prints what
 * GetEmployeesDataList returns and depends on its dictionary keys.
 */
using Xtractor.Logging;
using Xtractor.Utils;
using System;
using System.DirectoryServices;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xtractor.DataModels;
using Xtractor.DataModels.SourceAttributesModel;

namespace Xtractor.Sync.SourceModules
{
    class ActiveDirectoryModule : ISourceModule
    {
        /// <summary>
        /// Holds only domain components with no server name, e.g. "DC=corp,DC=local".
        /// </summary>
        private readonly string _ldapPath;
        /// <summary>
        /// Must contain a "Primary" entry. Both Get methods read it outside their try blocks, so a
        /// missing key escapes as KeyNotFoundException rather than being wrapped.
        /// </summary>
        private readonly Dictionary<string, MappingAttributes> _mappingAttributesDictionary;
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;
        /// <summary>
        /// The same filter is shared by both searches, so the email list and the employee list
        /// cover the same set of users.
        /// </summary>
        private readonly string _ldapQuery;
        /// <summary>
        /// Assigned only after validation passes. Validation either returns true or throws, so any
        /// module whose constructor finished has a bound entry.
        /// </summary>
        private readonly DirectoryEntry _directoryEntry;

        public ActiveDirectoryModule(ActiveDirectorySourceAttributes sourceAttributes,
            XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage)
        {
            _xtractorLogMessage = xtractorLogMessage;
            _generateConsoleMessage = generateConsoleMessage;
            _mappingAttributesDictionary = sourceAttributes.MappingAttributes;

            // Example: a domain of "corp.local" splits into "corp" and "local", which become
            // "DC=corp,DC=local".
            string[] domainParts = sourceAttributes.SourceSettings.Domain.Split('.');
            List<string> distinguishedNamesList =
                domainParts.Select(dc => $"DC={dc}").ToList();
            // An empty or null value means no group restriction; otherwise it is the distinguished
            // name of a group whose members are searched.
            string groupMembership = sourceAttributes.SourceSettings.DistinguishedName;

            _ldapPath = string.Join(",", distinguishedNamesList) ?? "";
            if (string.IsNullOrEmpty(groupMembership))
            {
                // Matches person user objects that have any userPrincipalName. It excludes
                // disabled accounts, which the bitwise-AND matching rule finds by testing flag 2
                // of userAccountControl, and the three built-in account names.
                _ldapQuery =
                    "(&(objectCategory=User)(objectClass=person)(userPrincipalName=*)" +
                    "(!(userAccountControl:1.2.840.113556.1.4.803:=2))(!(name=Administrator))(!(name=Guest))(!(name=DefaultAccount)))";
            }
            else
            {
                // Adds a memberOf clause so only direct members of the configured group match. The
                // group name is escaped so that characters such as parentheses cannot end the
                // clause early.
                _ldapQuery =
                    "(&(objectCategory=User)(objectClass=person)(userPrincipalName=*)" +
                    "(!(userAccountControl:1.2.840.113556.1.4.803:=2))(!(name=Administrator))(!(name=Guest))(!(name=DefaultAccount))" +
                    $"(memberOf={EscapeLdapFilterValue(groupMembership)}))";
            }

            try
            {
                if (ValidateSourceAttributes())
                {
                    // Reached only when the existence check passed. The path names no server, only
                    // the domain components.
                    _directoryEntry = new DirectoryEntry($"LDAP://{_ldapPath}");
                }
            }
            catch (InvalidActiveDirectoryObject invalidActiveDirectoryObject)
            {
                throw new InvalidAuthorizationAttributes(invalidActiveDirectoryObject.Message);
            }
            catch (DirectoryServicesCOMException directoryServicesCOMException)
            {
                throw new DirectoryServicesCOMException(directoryServicesCOMException.Message);
            }
        }

        /// <summary>
        /// Replaces backslash, asterisk, both parentheses and NUL with a backslash and two hex
        /// digits; every other character, commas included, is kept. Example: "CN=R&amp;D (EU)"
        /// becomes "CN=R&amp;D \28EU\29". It is only called with a non-empty value.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escapedValue = new StringBuilder();
            foreach (char character in value)
            {
                switch (character)
                {
                    case '\\':
                        escapedValue.Append("\\5c");
                        break;
                    case '*':
                        escapedValue.Append("\\2a");
                        break;
                    case '(':
                        escapedValue.Append("\\28");
                        break;
                    case ')':
                        escapedValue.Append("\\29");
                        break;
                    case '\0':
                        escapedValue.Append("\\00");
                        break;
                    default:
                        escapedValue.Append(character);
                        break;
                }
            }
            return escapedValue.ToString();
        }

        /// <summary>
        /// Queries the directory for the path. It never returns false: it either returns true or
        /// throws, and the constructor relies on that.
        /// </summary>
        public bool ValidateSourceAttributes()
        {
            if (!DirectoryEntry.Exists("LDAP://" + _ldapPath))
                throw new InvalidActiveDirectoryObject("Check the Active Directory Source Attributes.");
            return true;
        }

        /// <summary>
        /// Returns the lowercase corporate email of each matching user. Users without the mapped
        /// email attribute are reported as failures and left out.
        /// </summary>
        public List<string> GetEmployeeCorporateEmailList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingCorporateEmailList, null);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GettingCorporateEmailList, null);
            MappingAttributes mappingAttributes = _mappingAttributesDictionary["Primary"];
            List<string> corporateEmailList = new List<string>();
            try
            {
                // No property list is given, so each result carries the searcher's default
                // attributes.
                DirectorySearcher directorySearcher =
                    new DirectorySearcher(_directoryEntry, _ldapQuery);

                // Each FindAll call runs the search again. The count includes users who are
                // skipped later for a missing attribute, and it is 0 when nothing matches.
                int numberOfUsers = (directorySearcher.FindAll().Count > 0) ? directorySearcher.FindAll().Count : 0;
                _xtractorLogMessage.DebugLog(DebugMessage.FoundUsers, $"Found Users: {numberOfUsers}");
                _generateConsoleMessage.DebugOutputMessage(DebugMessage.FoundUsers, $"Found Users: {numberOfUsers}");

                foreach (SearchResult searchResult in directorySearcher.FindAll())
                {
                    // A result without "name" throws here, and the catch turns the whole call into
                    // a DirectoryServicesReferralError.
                    string userName =  searchResult.Properties["name"][0].ToString();
                    // The email is read from a DirectoryEntry bound to the result rather than from
                    // the search result, so each check and each read binds to the user's object.
                    if (searchResult.GetDirectoryEntry().Properties[mappingAttributes.CorporateEmail].Count != 0)
                    {
                        string corporateEmail = searchResult.GetDirectoryEntry().Properties[mappingAttributes.CorporateEmail].Value.ToString()?.ToLower();
                        corporateEmailList.Add(corporateEmail);
                    }
                    else
                    {
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
                    }
                }
                return corporateEmailList;
            }
            catch (Exception directoryServicesReferralError)
            {
                throw new DirectoryServicesReferralError(directoryServicesReferralError.Message);
            }
        }
        
        /// <summary>
        /// Returns one dictionary per user that has a name, corporate email, personal email and
        /// phone number. It logs its start but writes no console debug line for it.
        /// </summary>
        public List<Dictionary<string, string>> GetEmployeesDataList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingEmployeeData, null);
            List<Dictionary<string, string>> employeeList = new List<Dictionary<string, string>>();
            MappingAttributes mappingAttributes = _mappingAttributesDictionary["Primary"];
            try
            {
                // Limits the attributes loaded into each result to these. "name" is added so that
                // failure messages can name the user.
                string[] arrayOfEmployeeProperties =
                {
                    mappingAttributes.Name,
                    mappingAttributes.CorporateEmail,
                    mappingAttributes.PersonalEmail,
                    mappingAttributes.PhoneNumber,
                    "name"
                };

                DirectorySearcher directorySearcher =
                    new DirectorySearcher(_directoryEntry, _ldapQuery, arrayOfEmployeeProperties);

                int numberOfUsers = (directorySearcher.FindAll().Count > 0) ? directorySearcher.FindAll().Count : 0;
                _xtractorLogMessage.DebugLog(DebugMessage.FoundUsers, $"Found Users: {numberOfUsers}");
                _generateConsoleMessage.DebugOutputMessage(DebugMessage.FoundUsers, $"Found Users: {numberOfUsers}");

                foreach (SearchResult searchResult in directorySearcher.FindAll())
                {
                    string userName = searchResult.Properties["name"][0].ToString();
                    // All four attributes must be present. The corporate email is checked through
                    // the bound entry, as in the email list, and the other three through the
                    // loaded properties.
                    if(searchResult.Properties[mappingAttributes.Name]?.Count > 0 &&
                        searchResult.GetDirectoryEntry().Properties[mappingAttributes.CorporateEmail].Count != 0 &&
                        searchResult.Properties[mappingAttributes.PersonalEmail]?.Count > 0 &&
                        searchResult.Properties[mappingAttributes.PhoneNumber]?.Count > 0)
                    { 
                        // The name and both emails are lowercased; the phone number is kept as
                        // stored.
                        string fullName = searchResult.Properties[mappingAttributes.Name][0].ToString().ToLower();
                        string corporateEmail = searchResult.GetDirectoryEntry().
                            Properties[mappingAttributes.CorporateEmail].Value.ToString().ToLower();
                        string personalEmail = searchResult.Properties[mappingAttributes.PersonalEmail][0].ToString().ToLower();
                        string phoneNumber = searchResult.Properties[mappingAttributes.PhoneNumber][0].ToString();

                        // ShowEmployeeData reads these exact keys, so renaming one here breaks
                        // that method.
                        employeeList.Add(new Dictionary<string, string>()
                        {
                            { "Full Name", fullName },
                            { "Corporate Email", corporateEmail },
                            { "Personal Email", personalEmail },
                            { "Phone Number", phoneNumber }
                        });
                    }
                    else
                    {
                        _xtractorLogMessage.FailureLog(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
                        _generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
                    }
                }
                return employeeList;
            }
            catch (Exception directoryServicesReferralError)
            {
                throw new DirectoryServicesReferralError(directoryServicesReferralError.Message);
            }
        }
        
        /// <summary>
        /// Prints each employee under a header. An empty list prints only the header, and a
        /// dictionary missing any of the four keys throws KeyNotFoundException.
        /// </summary>
        public void ShowEmployeeData(List<Dictionary<string, string>> employeeDatalist)
        {
            Console.WriteLine("Found Users Data:");
            foreach(Dictionary<string,string> employeeDetails in employeeDatalist)
            {
                // Corporate email leads each entry, and the other three fields follow on indented
                // lines.
                Console.WriteLine($"|-->Corporate Email: {employeeDetails["Corporate Email"]}" +
                                       $"\n\t\t|--> Full Name: {employeeDetails["Full Name"]}" +
                                       $"\n\t\t|--> Personal Email: {employeeDetails["Personal Email"]}" +
                                       $"\n\t\t|--> Phone Number: {employeeDetails["Phone Number"]}");
            }
        }
    }
}
