/*
 * Serializable exception whose one constructor requires a message and passes it to Exception
 * unchanged.
 */
using System;

namespace Privivio.Data.Exceptions
{
    [Serializable]
    public class SpecificationException: Exception
    {
        public SpecificationException(string typesDontMatch): base(typesDontMatch)
        {
            
        }
    }
}
