/*
 * Exception for authorization values that fail validation; message only.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidAuthorizationAttributes : Exception
    {
        public InvalidAuthorizationAttributes(string message) : base(message)
        {
        }
    }
}
