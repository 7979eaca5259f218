/*
 * The Active Directory source section of the configuration. XtractorAutoSync reads
 * AutoSyncAttributes from it and uses Interval as the hour step of the crontab entry.
 * MappingAttributes is a name-keyed dictionary of column mappings.
 */
using System.Collections.Generic;

namespace Xtractor.DataModels.SourceAttributesModel
{
    internal class ActiveDirectorySourceAttributes
    {
        public ActiveDirectorySourceSettings SourceSettings { get; set; }
        public AutoSyncAttributes AutoSyncAttributes { get; set; }
        public Dictionary<string, MappingAttributes> MappingAttributes { get; set; }
    }

    internal class ActiveDirectorySourceSettings
    {
        public string Domain { get; set; }
        public string DistinguishedName { get; set; }
    }

    internal class AutoSyncAttributes
    {
        public string AutoSyncType { get; set; }
        public bool AutoSyncOption { get; set; }
        public int Interval { get; set; }
    }
}
