/*
 * Exception for a CSV file that cannot be used; message only.
 */
using System;

namespace Xtractor.Utils
{
    class InvalidCsvFile : Exception
    {
        public InvalidCsvFile(string message) : base(message)
        {
        }
    }
}
