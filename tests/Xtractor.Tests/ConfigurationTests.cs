/*
 * Checks that a configuration file round-trips through YAML. It also checks that an unparsable or
 * missing file is reported, both by the readers and by the command line.
 */
using System.Collections.Generic;
using System.IO;
using Xtractor.Configuration;
using Xtractor.DataModels;
using Xtractor.DataModels.SourceAttributesModel;
using Xtractor.Utils;
using Xunit;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Xtractor.Tests
{
    public class ConfigurationTests : TestFolder
    {
        [Fact]
        public void ConfigurationWrittenAsInitWritesItIsReadBack()
        {
            var configuration = new YamlConfiguration<CsvSourceAttributes>
            {
                ServerName = "http://127.0.0.1:5000",
                AuthorizationAttributes = new AuthorizationAttributes
                {
                    AccessToken = "token", OrganizationId = "org-1", PrivateKeyLocation = "org-private-key.pem"
                },
                SourceType = "CSV",
                SourceAttributes = new CsvSourceAttributes
                {
                    SourceSettings = new CsvSourceSettings { CSVFilePath = "users.csv" },
                    MappingAttributes = new Dictionary<string, MappingAttributes>
                    {
                        { "Primary", new MappingAttributes { Name = "[Primary] Full Name", PhoneNumber = "[Primary] Phone Number" } }
                    }
                }
            };
            // The camel-case convention gives keys such as serverName and sourceType, the same
            // ones the other tests write into configuration files by hand.
            File.WriteAllText("x.config", new SerializerBuilder()
                .WithNamingConvention(CamelCaseNamingConvention.Instance).Build().Serialize(configuration));

            var parsed = new ParseConfiguration<CsvSourceAttributes>("x.config");

            // GetSourceType reads the same file and yields the source type on its own.
            Assert.Equal("CSV", new GetSourceType("x.config").SourceType);
            Assert.Equal("http://127.0.0.1:5000", parsed.ServerName);
            Assert.Equal("org-1", parsed.AuthorizationAttributes.OrganizationId);
            Assert.Equal("org-private-key.pem", parsed.AuthorizationAttributes.PrivateKeyLocation);
            Assert.Equal("users.csv", parsed.SourceAttributes.SourceSettings.CSVFilePath);
            Assert.Equal("[Primary] Phone Number", parsed.SourceAttributes.MappingAttributes["Primary"].PhoneNumber);
        }

        [Fact]
        public void BrokenConfigurationIsInvalidConfiguration()
        {
            // [unclosed opens a YAML flow sequence that never ends, so the file cannot be parsed.
            File.WriteAllText("broken.config", "sourceType: CSV\nserverName: [unclosed\n");

            Assert.Throws<InvalidConfiguration>(() => new GetSourceType("broken.config"));
            Assert.Throws<InvalidConfiguration>(() => new ParseConfiguration<CsvSourceAttributes>("broken.config"));
            // From the command line the same failure is printed rather than thrown, and a missing
            // file gets a message of its own.
            Assert.Contains("Invalid Configuration File.", PlatformFixture.RunXtractor(Folder, "update -f broken.config"));
            Assert.Contains("File Not Found.", PlatformFixture.RunXtractor(Folder, "status -f missing.config"));
        }
    }
}
