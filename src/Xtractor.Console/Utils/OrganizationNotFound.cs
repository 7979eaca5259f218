/*
 * Exception raised when the organization cannot be found; message only.
 */
using System;

namespace Xtractor.Utils
{
    class OrganizationNotFound : Exception
    {
        public OrganizationNotFound(string message) : base(message)
        {
        }
    }
}
