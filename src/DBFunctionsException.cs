/*
 * Exception type that adds nothing to Exception beyond the standard constructors for a message, an
 * inner exception and deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace De.Torderel.CPWS.Framework.Utils
{
    [Serializable]
    public class DBFunctionsException : Exception
    {
        public DBFunctionsException()
        {

        }

        public DBFunctionsException(string msg) : base(msg)
        {
        }
        
        public DBFunctionsException(string msg, Exception ex) : base(msg, ex)
        {
        }
        
        protected DBFunctionsException(SerializationInfo si, StreamingContext sc) : base(si, sc)
        {
        }
    }
}
