/*
 * Reads a YAML configuration file and returns the scalar stored under its top-level sourceType
 * key. Only YAML parse errors are turned into InvalidConfiguration; other failures, such as a
 * missing file or a root that is not a mapping, pass through unchanged.
 */
#nullable enable

using System.IO;
using Xtractor.Utils;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace Xtractor.Configuration
{
    public class GetSourceType
    {
        public string SourceType { get; }

        public GetSourceType(string configFilePath)
        {
            try
            {
                var fileContents = File.ReadAllText(configFilePath);
                var stringReader = new StringReader(fileContents);

                var yamlStream = new YamlStream();
                yamlStream.Load(stringReader);

                var mapping =
                    (YamlMappingNode) yamlStream.Documents[0].RootNode;

                var sourceType = mapping.Children[new YamlScalarNode("sourceType")];
                SourceType = (string) sourceType;
            }
            catch (YamlException ye)
            {
                throw new InvalidConfiguration(ye.Message);
            }
        }
    }
}
