/*
 * Runs sync jobs in-process through PlatformTests.Run, with an Active Directory source in place of
 * the fixture's CSV one. Each test writes its own configuration and checks which users of one
 * group, or of the whole domain, the output reports. The class is in the Platform collection, so
 * its tests run one at a time with the other platform tests, which lets them change the
 * process-wide current directory.
 */
using System;
using System.IO;
using Xunit;
using static Xtractor.Tests.PlatformTests;

namespace Xtractor.Tests
{
    // Against slapd standing in for the example.com domain controller (stubs/ad), which tests/run starts.
    [Collection("Platform")]
    public class ActiveDirectoryTests : IDisposable
    {
        private readonly string _previousFolder = Directory.GetCurrentDirectory();

        public ActiveDirectoryTests(PlatformFixture platform)
        {
            // Relative names such as x.config resolve inside the fixture folder from here on, and
            // Dispose restores the previous folder.
            Directory.SetCurrentDirectory(platform.Folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
        }

        private static string ConfigurationFor(string groupDistinguishedName, string nameAttribute = "name")
        {
            // Each call gets a fresh name, so configurations written by different tests or calls
            // never overwrite each other.
            string configuration = $"ad-{Guid.NewGuid():N}.config";
            // Keeps the part of x.config before its first sourceType: key, which holds the server
            // and authorization settings. It replaces the rest with an ActiveDirectory source that
            // maps Primary's name to nameAttribute.
            File.WriteAllText(configuration, File.ReadAllText("x.config").Split(new[] { "sourceType:" }, 2, StringSplitOptions.None)[0] +
                "sourceType: ActiveDirectory\nsourceAttributes:\n  sourceSettings:\n    domain: example.com\n" +
                $"    distinguishedName: '{groupDistinguishedName}'\n  mappingAttributes:\n    Primary:\n      name: {nameAttribute}\n" +
                "      corporateEmail: userPrincipalName\n      personalEmail: mail\n      phoneNumber: telephoneNumber\n");
            return configuration;
        }

        [Fact]
        public void FindsTheEnabledUsersOfTheGroupOrOfTheDomain()
        {
            string staff = ConfigurationFor("cn=Staff,ou=Groups,dc=example,dc=com");

            string added = Run(sync => sync.AddEmployee(), staff);
            Assert.Contains("Corporate Email: alice.archer@example.com", added);
            Assert.Contains("Corporate Email: bob.baker@example.com", added);
            Assert.Contains("User Attributes not Found. | User Name: Erin Ennis", added);
            string status = Run(sync => sync.GetStatusEmployee(), staff);
            Assert.Contains("Found Users: 3", status);
            Assert.Contains("erin.ennis@example.com", status);
            Assert.Equal(2, Count(status, "User found Active"));

            // An empty distinguished name widens the search to the whole domain, giving five users
            // instead of the group's three.
            string domain = Run(sync => sync.GetStatusEmployee(), ConfigurationFor(""));
            Assert.Contains("Found Users: 5", domain);
            Assert.Contains("dave.dunn@example.com", domain);
            Assert.Contains("frank.ford@example.com", domain);
            Assert.DoesNotContain("carol.cole@example.com", domain);
            Assert.DoesNotContain("administrator@example.com", domain);
        }

        [Fact]
        public void AMappedNameOtherThanNameIsReadAndUsersLackingItAreReportedByTheirName()
        {
            string staff = "cn=Staff,ou=Groups,dc=example,dc=com";

            // With cn as the name attribute, the expected full name is in lower case, as it is for
            // the CSV source.
            Assert.Contains("Full Name: alice archer", Run(sync => sync.UpdateEmployee(), ConfigurationFor(staff, "cn")));
            string lacking = ConfigurationFor(staff, "displayName");
            // Under displayName, update skips a user who lacks that attribute and reports her by
            // name. Status does not read the name, so it still lists erin.
            Assert.Contains("User Attributes not Found. | User Name: Alice Archer", Run(sync => sync.UpdateEmployee(), lacking));
            Assert.Contains("Corporate Email: erin.ennis@example.com", Run(sync => sync.GetStatusEmployee(), lacking));
        }

        [Fact]
        public void SpecialCharactersOfTheGroupDistinguishedNameAreEscaped()
        {
            // The characters *, ( and ) are special in LDAP search filters, and the single match
            // shows this name is matched literally.
            string status = Run(sync => sync.GetStatusEmployee(), ConfigurationFor("cn=R*D (Lab),ou=Groups,dc=example,dc=com"));

            Assert.Contains("Found Users: 1", status);
            Assert.Contains("frank.ford@example.com", status);
        }
    }
}
