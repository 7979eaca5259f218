/*
 * Source kinds with explicit numbers, so their integer values stay fixed.
 */
namespace Xtractor.DataModels
{
    internal enum SourceType
    {
        ActiveDirectory = 1,
        AzureActiveDirectory = 2,
        GSuite = 3,
        Csv = 4
    }
}
