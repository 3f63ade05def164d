/*
 * Two exceptions with fixed messages, for bad data and bad parameters.
 */
using System;

namespace InstHost.SevenZip
{
    public class DataErrorException : ApplicationException
    {
        public DataErrorException(): base("Data Error") {}
    }
    public class InvalidParamException : ApplicationException
    {
        public InvalidParamException(): base("Invalid Parameter") {}
    }
}
