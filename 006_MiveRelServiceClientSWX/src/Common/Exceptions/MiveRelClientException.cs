using System;

namespace MiveRel.Service.Client.Common.Exceptions
{
    /// <summary>
    /// A storage service command that failed.
    /// </summary>
    public class MiveRelClientException : Exception
    {
        public MiveRelClientException(string message) : base(message)
        {
        }
    }
}
