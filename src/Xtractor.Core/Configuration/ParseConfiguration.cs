/*
 * Reads a YAML configuration file with camelCase keys into YamlConfiguration<T>. It exposes the
 * server name, the authorization attributes and the source-specific section typed as T. Only YAML
 * errors become InvalidConfiguration; a missing or unreadable file surfaces as the exception from
 * File.ReadAllText.
 */
using System.IO;
using Xtractor.DataModels;
using Xtractor.Utils;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Xtractor.Configuration
{
    internal class ParseConfiguration<T>
    {
        public string ServerName { get; }
        public AuthorizationAttributes AuthorizationAttributes { get; }
        public T SourceAttributes { get; }

        public ParseConfiguration(string configFilePath)
        {
            try
            {
                // With this naming convention, the property SourceAttributes is read from the key
                // sourceAttributes.
                var deserializer = new DeserializerBuilder()
                    .WithNamingConvention(CamelCaseNamingConvention.Instance)
                    .Build();
                var yamlConfiguration =
                    deserializer.Deserialize<YamlConfiguration<T>>(File.ReadAllText(configFilePath));

                ServerName = yamlConfiguration.ServerName;
                AuthorizationAttributes = yamlConfiguration.AuthorizationAttributes;
                SourceAttributes = yamlConfiguration.SourceAttributes;
            }
            catch (YamlException ye)
            {
                throw new InvalidConfiguration(ye.Message);
            }
        }
    }
}
