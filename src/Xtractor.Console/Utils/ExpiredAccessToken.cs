/*
 * Exception raised when the access token has expired; message only.
 */
using System;

namespace Xtractor.Utils
{
    class ExpiredAccessToken : Exception
    {
        public ExpiredAccessToken(string message) : base(message)
        {
        }
    }
}
