// Stands in for the framework's authorization part (Torderel.Framework.Security.Authorization):
// the authorization service is the usage-control (licence) server. It can't be reached here, so
// this stand-in always refuses: IsAllowed is false in every form and GetPolicies gives default
// DENIED with no entries. Also holds the Context type of Torderel.Framework.DO that IsAllowed takes.
using System.Collections.Generic;
using Torderel.Framework.DO;

namespace Torderel.Framework.Security.Authorization
{
    /// <summary>Describes what a request asks about: a whole application, one resource, or a component's entries.</summary>
    public class ResourceInfo
    {
        private ResourceInfo(string requestType, string componentId, string resourceUri, bool option)
        {
            RequestType = requestType;
            ComponentId = componentId;
            ResourceUri = resourceUri;
            Option = option;
        }

        public string RequestType { get; private set; }
        public string ComponentId { get; private set; }
        public string ResourceUri { get; private set; }
        /// <summary>The flag a non-ordinal request carries, kept as given.</summary>
        public bool Option { get; private set; }

        public static ResourceInfo CreateResourceInfoForApplicationRequest(string componentId)
        {
            return new ResourceInfo("Application", componentId, null, false);
        }

        public static ResourceInfo CreateResourceInfoForNonOrdinalResourceRequest(string componentId, string resourceUri, bool option)
        {
            return new ResourceInfo("NonOrdinalResource", componentId, resourceUri, option);
        }

        public static ResourceInfo CreateResourceInfoForListOfAuthorizationEntriesRequest(string componentId)
        {
            return new ResourceInfo("ListOfAuthorizationEntries", componentId, null, false);
        }
    }

    /// <summary>A component's policies: the default state and the entries that refine it.</summary>
    public class AuthorizationInfo
    {
        public AuthorizationInfo(AuthorizationState defaultAuthorizationState, IEnumerable<AuthorizationEntry> entries)
        {
            DefaultAuthorizationState = defaultAuthorizationState;
            AuthorizationEntryCollection = new List<AuthorizationEntry>(entries);
        }

        public AuthorizationState DefaultAuthorizationState { get; private set; }
        public IList<AuthorizationEntry> AuthorizationEntryCollection { get; private set; }
    }

    public interface IAuthorizationService
    {
        bool IsAllowed(ResourceInfo resourceInfo);
        bool IsAllowed(TorderelPrincipal principal, ResourceInfo resourceInfo, string access, Context context);
        AuthorizationInfo GetPolicies(ResourceInfo resourceInfo);
        string GenerateResourceUriFromRole(string moduleId, string componentId);
    }

    /// <summary>The licence server's stand-in: it grants nothing.</summary>
    public class AuthorizationService : IAuthorizationService
    {
        public bool IsAllowed(ResourceInfo resourceInfo)
        {
            return false;
        }

        public bool IsAllowed(TorderelPrincipal principal, ResourceInfo resourceInfo, string access, Context context)
        {
            return false;
        }

        public AuthorizationInfo GetPolicies(ResourceInfo resourceInfo)
        {
            return new AuthorizationInfo(AuthorizationState.DENIED, new AuthorizationEntry[0]);
        }

        public string GenerateResourceUriFromRole(string moduleId, string componentId)
        {
            return "resource://" + componentId + "/" + moduleId;
        }
    }
}

namespace Torderel.Framework.DO
{
    /// <summary>The data-object context a check may be made in; callers here pass null.</summary>
    public class Context
    {
    }
}
