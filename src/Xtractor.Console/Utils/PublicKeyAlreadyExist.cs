/*
 * Exception raised when the public key already exists; message only.
 */
using System;

namespace Xtractor.Utils
{
    class PublicKeyAlreadyExist : Exception
    {
        public PublicKeyAlreadyExist(string message) : base(message)
        {
        }
    }
}
