/*
 * Exception for a configuration file the program cannot use.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidConfiguration : Exception
    {
        public InvalidConfiguration(string message) : base(message)
        {
        }
    }
}
