using System;

/// A message from the server whose bytes don't hold the fields its type needs.
public class NetworkMessageParseException : Exception
{
    public NetworkMessageParseException(string message, Exception inner) : base(message, inner)
    {
    }
}
