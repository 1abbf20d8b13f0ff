/*
 * Serializable exception with an optional message and no state beyond Exception's own.
 */
using System;

namespace Privivio.Data.Exceptions;

[Serializable]
public class OrderByException: Exception
{
    public OrderByException()
    {
        
    }

    public OrderByException(string message): base(message)
    {
        
    }
}
