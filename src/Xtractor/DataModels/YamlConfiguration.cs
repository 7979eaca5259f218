/*
 * The top-level YAML shape. SourceType stays a string, and SourceAttributes is typed by the
 * caller's T.
 */
namespace Xtractor.DataModels
{
    internal class YamlConfiguration<T>
    {
        public string ServerName { get; set; }
        public AuthorizationAttributes AuthorizationAttributes { get; set; }
        public string SourceType { get; set; }
        public T SourceAttributes { get; set; }
    }
}
