using System;
using System.Net.WebSockets;

namespace Xtractor.Utils
{
    class ErrorConnection : Exception
    {
        public ErrorConnection(string message) : base(message)
        {
        }
    }
}
