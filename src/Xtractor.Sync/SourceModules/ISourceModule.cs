/*
 * The common contract for employee sources: a corporate email list, employee dictionaries, and a
 * way to show them.
 */
using System.Collections.Generic;

namespace Xtractor.Sync.SourceModules
{
    internal interface ISourceModule
    {
        List<string> GetEmployeeCorporateEmailList();
        List<Dictionary<string, string>> GetEmployeesDataList();
        void ShowEmployeeData(List<Dictionary<string, string>> employeeDatalist);
    }
}
