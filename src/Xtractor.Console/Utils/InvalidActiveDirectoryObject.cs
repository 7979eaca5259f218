/*
 * Exception for an Active Directory path that cannot be found.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidActiveDirectoryObject : Exception
    {
        public InvalidActiveDirectoryObject(string message) : base(message)
        {
        }
    }
}
