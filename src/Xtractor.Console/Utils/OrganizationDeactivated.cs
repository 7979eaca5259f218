/*
 * Exception raised when the organization is found deactivated; message only.
 */
using System;

namespace Xtractor.Utils
{
    class OrganizationDeactivated : Exception
    {
        public OrganizationDeactivated(string message) : base(message)
        {
        }
    }
}
