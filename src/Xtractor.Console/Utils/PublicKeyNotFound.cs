/*
 * Exception raised when no public key is found; message only.
 */
using System;

namespace Xtractor.Utils
{
    class PublicKeyNotFound : Exception
    {
        public PublicKeyNotFound(string message) : base(message)
        {
        }
    }
}
