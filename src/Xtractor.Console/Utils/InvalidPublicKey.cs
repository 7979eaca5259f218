/*
 * Exception for a public key in an invalid format; message only.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidPublicKey : Exception
    {
        public InvalidPublicKey(string message) : base(message)
        {
        }
    }
}
