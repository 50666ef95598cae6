/*
 * Registry-specific exception that passes its message and inner exception through the three
 * standard ApplicationException constructors.
 */
using System;

namespace ProfileOperations
{
    public class RegistryException : ApplicationException
    {
        public RegistryException()
            : base()
        { }
        public RegistryException(String message)
            : base(message)
        { }
        public RegistryException(String message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
