// Stands in for the framework's data-object part of security
// (Torderel.Framework.Security.DataObjectLocking): the descriptors of an authorization entry that
// give the consultant, client and employee number ranges it covers, as From/To strings
// (a number, "*" or empty).
namespace Torderel.Framework.Security.DataObjectLocking
{
    public enum AuthorizationEntryDataType
    {
        ConsultantDescriptor,
        ConsultantClientDescriptor,
        ConsultantClientEmployeeDescriptor
    }

    /// <summary>What an entry's DataDescription is; DataType tells which descriptor it is.</summary>
    public abstract class AuthorizationEntryDataDescriptor
    {
        public abstract AuthorizationEntryDataType DataType { get; }
    }

    public class ConsultantDescriptor : AuthorizationEntryDataDescriptor
    {
        public override AuthorizationEntryDataType DataType { get { return AuthorizationEntryDataType.ConsultantDescriptor; } }
        public string ConsultantFrom { get; set; }
        public string ConsultantTo { get; set; }
    }

    public class ConsultantClientDescriptor : AuthorizationEntryDataDescriptor
    {
        public override AuthorizationEntryDataType DataType { get { return AuthorizationEntryDataType.ConsultantClientDescriptor; } }
        public string ConsultantFrom { get; set; }
        public string ConsultantTo { get; set; }
        public string ClientFrom { get; set; }
        public string ClientTo { get; set; }
    }

    public class ConsultantClientEmployeeDescriptor : AuthorizationEntryDataDescriptor
    {
        public override AuthorizationEntryDataType DataType { get { return AuthorizationEntryDataType.ConsultantClientEmployeeDescriptor; } }
        public string ConsultantFrom { get; set; }
        public string ConsultantTo { get; set; }
        public string ClientFrom { get; set; }
        public string ClientTo { get; set; }
        public string EmployeeFrom { get; set; }
        public string EmployeeTo { get; set; }
    }
}
