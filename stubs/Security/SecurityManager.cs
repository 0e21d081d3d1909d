// Stands in for the framework's security part (Torderel.Framework.Security): the security manager
// that extends the principal by a component's usage-control scopes, the principal type, and the
// authorization entries with their states and scopes as NuKo reads them. The security manager
// records each ExtendPrincipal call, so a host can see which components were registered.
using System.Collections.Generic;
using Torderel.Framework.Security.DataObjectLocking;

namespace Torderel.Framework.Security
{
    /// <summary>Usage-control scopes; NuKo combines them with |.</summary>
    [System.Flags]
    public enum AuthorizationEntryScope
    {
        Consultant = 1,
        ConsultantClient = 2
    }

    public enum AuthorizationState
    {
        ALLOWED,
        DENIED
    }

    /// <summary>One usage-control entry: a role, its state and the number ranges it covers.</summary>
    public class AuthorizationEntry
    {
        public string Role { get; set; }
        public AuthorizationState AuthorizationState { get; set; }
        public AuthorizationEntryDataDescriptor DataDescription { get; set; }
    }

    /// <summary>The framework's principal; callers here only pass null for it.</summary>
    public class TorderelPrincipal
    {
    }

    public interface ISecurityManager
    {
        void ExtendPrincipal(string componentId, string subComponentId, string version, AuthorizationEntryScope scope);
    }

    public class SecurityManager : ISecurityManager
    {
        /// <summary>One recorded ExtendPrincipal call.</summary>
        public class Extension
        {
            public string ComponentId;
            public string SubComponentId;
            public string Version;
            public AuthorizationEntryScope Scope;
        }

        private readonly List<Extension> _extensions = new List<Extension>();

        /// <summary>Every ExtendPrincipal call in order.</summary>
        public IList<Extension> Extensions { get { return _extensions; } }

        public void ExtendPrincipal(string componentId, string subComponentId, string version, AuthorizationEntryScope scope)
        {
            _extensions.Add(new Extension { ComponentId = componentId, SubComponentId = subComponentId, Version = version, Scope = scope });
        }
    }
}
