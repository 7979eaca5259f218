/*
 * Exception for a failed directory search, carrying only a message.
 */
using System;

namespace Xtractor.Utils
{
    class DirectoryServicesReferralError : Exception
    {
        public DirectoryServicesReferralError(string message) : base(message)
        {
        }
    }
}
