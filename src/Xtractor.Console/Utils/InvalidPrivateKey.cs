/*
 * Exception for a private key that fails validation; message only.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidPrivateKey : Exception
    {
        public InvalidPrivateKey(string message) : base(message)
        {
        }
    }
}
