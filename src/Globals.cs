/*
 * Holds process-wide static references to services fetched from a root WorkItem's service
 * collection, so other code can reach them through read-only properties. One of the Init methods
 * must run before the properties are read. Until then, and for every service an Init call skips, a
 * property returns null or the value an earlier call left. A null WorkItem makes every Init method
 * do nothing.
 */
using Torderel.CC.Interfaces;
using Torderel.ConfigDB;
using Torderel.Framework.Data;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.WorkItemModel;

namespace De.Torderel.CPWS.Framework.Utils
{
  public class Globals
  {
    static ICCManager _ccManager = null;
    public static ICCManager CCManager { get { return _ccManager; } }
    static IConfigDBManager _configDBManager = null;
    public static IConfigDBManager ConfigDBManager { get { return _configDBManager; } }
    static IConnectionManager _connectionManager = null;
    public static IConnectionManager ConnectionManager { get { return _connectionManager; } }
    static ISqlAdmin _sqlAdmin = null;
    public static ISqlAdmin SQLAdmin { get { return _sqlAdmin; } }
    static ISecurityManager _secManager = null;
    public static ISecurityManager SecurityManager { get { return _secManager; } }
    static IAuthorizationService _authorizationService = null;
    public static IAuthorizationService AuthorizationService { get { return _authorizationService; } }
    static IDimitra _dimitra = null;
    public static IDimitra Dimitra { get { return _dimitra; } }
    /// <summary>
    /// Fetches every service the class holds, and calling it again replaces all of the references.
    /// </summary>
    public static void Init(WorkItem rootWorkItem)
    {
      if (null != rootWorkItem)
      {
        _ccManager = rootWorkItem.Services.Get<ICCManager>(true);
        _configDBManager = rootWorkItem.Services.Get<IConfigDBManager>();
        _connectionManager = rootWorkItem.Services.Get<IConnectionManager>();
        _sqlAdmin = rootWorkItem.Services.Get<ISqlAdmin>();
        _secManager = rootWorkItem.Services.Get<ISecurityManager>(true);
        _authorizationService = rootWorkItem.Services.Get<IAuthorizationService>();
        _dimitra = rootWorkItem.Services.Get<IDimitra>();
      }
    }

    /// <summary>
    /// Initializes Globals without fetching the ICCManager service.
    /// </summary>
    public static void InitWithoutCCManager(WorkItem rootWorkItem)
    {
      // Performs the same lookups as Init except ICCManager, so _ccManager keeps whatever an
      // earlier Init assigned.
      if (null != rootWorkItem)
      {
        _configDBManager = rootWorkItem.Services.Get<IConfigDBManager>();
        _connectionManager = rootWorkItem.Services.Get<IConnectionManager>();
        _sqlAdmin = rootWorkItem.Services.Get<ISqlAdmin>();
        _secManager = rootWorkItem.Services.Get<ISecurityManager>(true);
        _authorizationService = rootWorkItem.Services.Get<IAuthorizationService>();
        _dimitra = rootWorkItem.Services.Get<IDimitra>();
      }
    }
    /// <summary>
    /// Each service is fetched only when its flag is set in initType, so flags can be combined in
    /// one call, and fields without a flag keep their previous values. This overload has no flag
    /// for the authorization service and never assigns it.
    /// </summary>
    public static void Init(WorkItem rootWorkItem, InitType initType)
    {
      if (null != rootWorkItem)
      {
        if (initType.HasFlag(InitType.CCManager))
        {
          _ccManager = rootWorkItem.Services.Get<ICCManager>(true);
        }
        if (initType.HasFlag(InitType.ConfigDbManager))
        {
          _configDBManager = rootWorkItem.Services.Get<IConfigDBManager>();
        }
        if (initType.HasFlag(InitType.ConnectionManager))
        {
          _connectionManager = rootWorkItem.Services.Get<IConnectionManager>();
        }
        if (initType.HasFlag(InitType.SqlAdmin))
        {
          _sqlAdmin = rootWorkItem.Services.Get<ISqlAdmin>();
        }
        if (initType.HasFlag(InitType.SecurityManager))
        {
          _secManager = rootWorkItem.Services.Get<ISecurityManager>(true);
        }
        if (initType.HasFlag(InitType.Dimitra))
        {
          _dimitra = rootWorkItem.Services.Get<IDimitra>();
        }
      }
    }
  }
}
