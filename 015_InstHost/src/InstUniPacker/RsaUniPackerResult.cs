/*
 * Holds a result string with signature and error flags plus an exception, and prints as that
 * string.
 */
using System;

namespace InstUniPacker
{
    public class RsaUniPackerResult
    {
        public string DecriptionResult { get; set; }
        public bool IsSigned { get; set; }
        public bool IsErrorDecryption { get; set; }
        public Exception DecryptionException { get; set; }

        public override string ToString()
        {
            // A null or empty result falls back to object's ToString, which gives the type name.
            if (string.IsNullOrEmpty(DecriptionResult))
                return base.ToString();
            return DecriptionResult;
        }
    }
}
