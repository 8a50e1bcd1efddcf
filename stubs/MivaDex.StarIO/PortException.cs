// Stand-in for MivaDex.StarIO.PortException (the maker's port library is not in the tree).
using System;

namespace MivaDex.StarIO
{
    /// <summary>Thrown when a port cannot be opened, or a write, read or query on it fails.</summary>
    public class PortException : Exception
    {
        public PortException(string message) : base(message) { }

        public PortException(string message, Exception inner) : base(message, inner) { }
    }
}
