/*
 * Exception for a failed connection, carrying only a text message.
 */
using System;

namespace Xtractor.Utils
{
    class ErrorConnection : Exception
    {
        public ErrorConnection(string message) : base(message)
        {
        }
    }
}
