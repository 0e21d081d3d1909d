/*
 * Exception for a setting that is missing from the configuration store or can't be reached;
 * ConfigDBNet throws it when an entry it looks up does not exist.
 */
using System;
using System.Runtime.Serialization;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// This Exception is used if some of the properties necessary for operation are missed in 
    /// the ConfigDB or can't be accessed in some other way.
    /// </summary>
    [Serializable]
	public class ConfigException : Exception
	{
		public ConfigException()
		{
		}
		public ConfigException (string msg) : base (msg)
		{
		}
		public ConfigException (string msg, Exception ex) : base (msg, ex)
		{
		}
        protected ConfigException (SerializationInfo si, StreamingContext sc) : base(si, sc)
        {
        }
	}
}
