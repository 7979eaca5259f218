/*
 * Exception for a public key judged incorrect; carries only a message.
 */
using System;

namespace Xtractor.Utils
{
    class IncorrectPublicKey : Exception
    {
        public IncorrectPublicKey(string message) : base(message)
        {
        }
    }
}
