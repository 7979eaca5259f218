/*
 * Names the per-employee failure events; both employee sources report EmployeeAttributesNotFound.
 */
namespace Xtractor.Logging
{
    internal enum FailureMessage
    {
        EmployeeIdNotFound,
        EmployeeAlreadyExists,
        EmployeeAttributesNotFound,
        EmployeeAlreadyActivated,
        EmployeeFoundDeactivated,
        InvalidEmployeeSignature
    }
}
