/*
 * Answers usage-right questions for one security context by combining the framework's
 * authorization service with number-range entries. CheckProg asks whether a component may be used
 * at all, CheckRole whether one of its roles may be used, and the CheckOB overloads whether a role
 * is allowed for a consultant number, optionally with client and employee numbers. Before any
 * question, PrvExtendNukoPrincipal registers the component once with the security manager, and
 * through ExtendPrincipalsInHierarchie it also registers the component's Lohn and PWS base
 * modules. The CheckOB paths expand the request into a map of components to roles that includes
 * the base modules. IsInRole then fetches and caches each component's policies and runs every
 * matching entry through CheckAuthEntry and CheckRange, while the compact-product flag fixed at
 * construction chooses which module tables apply.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.DO;
using De.Torderel.CPWS.Framework.Utils;

using AuthEntry = Torderel.Framework.Security.AuthorizationEntry;


namespace De.Torderel.CPWS.Framework.Utils
{
    using Torderel = global::Torderel;
    public class NuKo
    {
        /// <summary>
        /// Component id of the PWS base module; it ends the base-module chain in
        /// ExtendPrincipalsInHierarchie, and the role lookups add it with role 0101 as a parent of
        /// Lohn and PWS components.
        /// </summary>
        public const string PWS_BASIS_ID = "P0000028";
        public const string PWS_BASIS_CONSULTANTCLIENT_ROLE = "0101";
        /// <summary>
        /// Lohn base module ids for the full and for the compact product; an instance uses only one
        /// of them, chosen by _isLohnCompact.
        /// </summary>
        public const string LOHN_BASIS_ID = "P0000030";
        public const string LOHN_BASIS_COMPACT_ID = "P0000047";
        public const string LOHN_BASIS_CONSULTANTCLIENT_ROLE = "0101";
        /// <summary>
        /// Employee-level base role; the employee lookup pairs it with 0101 when it adds the Lohn
        /// base module, so base entries for either role are evaluated.
        /// </summary>
        public const string LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE = "0102";
        /// <summary>
        /// Role of entries that apply whatever role was requested, provided their descriptor type
        /// fits the consultant, client or employee check being run.
        /// </summary>
        private const string GlobalNukoRole = "0000";
        /// <summary>
        /// Set once at construction by IsLohnCompact and never changed; it decides which Lohn and
        /// PWS tables drive the hierarchy walk and the base-module lookups.
        /// </summary>
        private readonly bool _isLohnCompact;
        private string _struserName;
        private string _strauthenticationType;
        /// <summary>
        /// Component ids already passed to the security manager's ExtendPrincipal; each id is
        /// extended at most once per instance, whatever scopes or version later calls bring.
        /// </summary>
        private readonly List<string> _extendedNukoPrincipals;
        /// <summary>
        /// Module tables keyed by component id and filled by InitLohnComponentDictionarys; their
        /// role lists decide when a requested role pulls in the base modules.
        /// </summary>
        private Dictionary<string, ComponentRoles> _LohnComponents;
        private Dictionary<string, ComponentRoles> _LohnCompactComponents;
        private Dictionary<string, ComponentRoles> _PWSComponents;
        private Dictionary<string, ComponentRoles> _PWSCompactComponents;
        /// <summary>
        /// Policy cache per component id, filled on first use in IsInRole and emptied only by
        /// ReloadNukoEntries.
        /// </summary>
        private IDictionary<string, AuthorizationInfo> _componentAuthorizationInfos;
        /// <summary>
        /// CheckProg answers per component id; nothing in this class clears it, so a program right
        /// is read from the service once per instance.
        /// </summary>
        private IDictionary<string, bool> _componentProgramAllowedCache;

        /// <summary>
        /// Liste der Nutzungskontrollenrechte, die bei einer Nukoabfrage geprüft werden.
        /// </summary>
        private readonly List<AuthorizationEntryScope> _authorizationToCheck;

        /// <summary>
        /// Authorization Service des Frameworks.
        /// </summary>
        private readonly IAuthorizationService _authorizationService;

        /// <summary>
        /// Security Manager des Frameworks.
        /// </summary>
        private readonly ISecurityManager _securityManager;

        /// <summary>
        /// Liste mit Resourcen, die bei einer Nukoabfrage abgeprüft werden.
        /// </summary>
        private readonly IDictionary<string, ResourceInfo> _resourceInfos;

        /// <summary>
        /// Resource für die Prüfung von Resourcen vom Typ Anwendung.
        /// </summary>
        private readonly ResourceInfo _resourceInforForApplication;

        /// <summary>
        /// Resource für die Prüfung von Resourcen vom Typ Funktion.
        /// </summary>
        private readonly ResourceInfo _resourceInfoForFunction;

        public string UserName
        {
            get
            {
                return _struserName;
            }
        }

        public string AuthenticationType
        {
            get
            {
                return _strauthenticationType;
            }
        }


        /// <summary>
        /// Uses the framework's global authorization service and security manager and leaves the
        /// resource-info fields null, so the Get helpers build a resource info per component on
        /// demand. The passed component is registered, with its base modules, before the
        /// constructor returns.
        /// </summary>
        public NuKo(ConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck)
        {
            // Init must run first: it creates the caches that the later steps and every check
            // method rely on.
            Init();
            _authorizationService = Globals.AuthorizationService;
            _securityManager = Globals.SecurityManager;

            // The scopes are copied, so later changes to the caller's list have no effect; a null
            // list makes this loop throw NullReferenceException.
            _authorizationToCheck = new List<AuthorizationEntryScope>();
            foreach (var scope in authorizationToCheck)
            {
                _authorizationToCheck.Add(scope);
            }

            // The compact flag and the module tables must exist before the registration below,
            // because ExtendPrincipalsInHierarchie reads both to pick the base modules.
            _isLohnCompact = IsLohnCompact();
            InitLohnComponentDictionarys();
            _extendedNukoPrincipals = new List<string>();
            // Registers the component with its own version and the copied scopes; a later
            // CheckProg for the same id finds it in _extendedNukoPrincipals and does not extend it
            // again.
            PrvExtendNukoPrincipal((IConfigDBNet)myComponent, _authorizationToCheck);
        }

        /// <summary>
        /// Constructor mit Angabe der gewünschten Prüfungen.
        /// </summary>
        /// <param name="myComponent">
        /// Component, für die geprüft werden soll.
        /// </param>
        /// <param name="authorizationToCheck">
        /// Enthaelt die Liste von Nutzungskontrollenrechten, die bei einer Nukoabfrage geprüft werden sollen.
        /// </param>
        /// <param name="authorizationService">
        /// Interne Schnittstelle des Frameworks zum Auswerten der Nutzungskontrolle. Die Klasse NuKo hät sich 
        /// eine Referenz auf die Schnittstelle.
        /// </param>
        /// <param name="securityManager">
        /// Interne Schnittstelle des Frameworks für das Sicherheitskonzept. Die Klasse NuKo hält sich eine 
        /// Referenz auf diese Schnittstelle.
        /// </param>
        /// <param name="resourceInfos">
        /// Prüfinformationen für Modul und Funktion. Für die Funktionsprüfung wird auch die zu prüfenden Rolle benötigt.
        /// </param>
        /// <param name="resourceInforForApplication">
        /// Prüfinformationen für das gesamte Programm.
        /// </param>
        public NuKo(IConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck, IAuthorizationService authorizationService, ISecurityManager securityManager, IDictionary<string, ResourceInfo> resourceInfos, ResourceInfo resourceInforForApplication, ResourceInfo resourceInfoForFunction)
        {
            // Same order as the other constructor; a null service or manager falls back to the
            // framework globals, while null resource infos stay null and make the Get helpers
            // build infos on demand.
            Init();
            if (authorizationService != null)
            {
                this._authorizationService = authorizationService;
            }
            else
            {
                this._authorizationService = Globals.AuthorizationService; 
            }
            if (securityManager != null)
            {
                this._securityManager = securityManager;
            }
            else
            {
                this._securityManager = Globals.SecurityManager;
            }
            
            // An injected dictionary replaces the built ones for every component: GetResourceInfos
            // returns it unchanged, so it must hold a key for each component and base module a
            // CheckOB call evaluates, or the lookup in IsInRole throws KeyNotFoundException.
            this._resourceInfos = resourceInfos;
            // A non-null application or function info is used for every component id later passed
            // to CheckProg or CheckRole, not just for the component given here.
            this._resourceInforForApplication = resourceInforForApplication;
            this._resourceInfoForFunction = resourceInfoForFunction;

            this._authorizationToCheck = new List<AuthorizationEntryScope>();
            foreach (var scope in authorizationToCheck)
            {
                this._authorizationToCheck.Add(scope);
            }

            this._isLohnCompact = IsLohnCompact();
            this.InitLohnComponentDictionarys();
            this._extendedNukoPrincipals = new List<string>();
            // The copied scope list is also what every later registration through the check
            // methods uses, so one combined scope applies to all components of this instance.
            PrvExtendNukoPrincipal(myComponent, this._authorizationToCheck);
        }

        private void Init()
        {
            // Thread.CurrentPrincipal is read once here, so UserName and AuthenticationType do not
            // follow later changes of the thread principal.
            IIdentity identity = Thread.CurrentPrincipal.Identity;
            
            this._strauthenticationType = identity.AuthenticationType;
            this._struserName = identity.Name;    

            _componentAuthorizationInfos = new Dictionary<string, AuthorizationInfo>();
            _componentProgramAllowedCache = new Dictionary<string, bool>();

        }

        /// <summary>
        /// Returns the injected dictionary if there is one; otherwise it builds a fresh dictionary
        /// on every call, with a list-of-entries request per component id. The ids come from
        /// dictionary keys, so Add never meets a duplicate.
        /// </summary>
        private IDictionary<string, ResourceInfo> GetResourceInfos(IEnumerable<string> componentIds)
        {
            if (this._resourceInfos == null)
            {
                var resourceInfos = new Dictionary<string, ResourceInfo>();

                foreach (var componentId in componentIds)
                {
                    resourceInfos.Add(componentId, ResourceInfo.CreateResourceInfoForListOfAuthorizationEntriesRequest(componentId));
                }

                return resourceInfos;
            }

            return this._resourceInfos;
        }

        /// <summary>
        /// Uses the injected application info if present, otherwise builds an application request
        /// for the given component id.
        /// </summary>
        private ResourceInfo GetResourceInforForApplication(string componentId)
        {
            if (this._resourceInforForApplication == null)
            {
                return ResourceInfo.CreateResourceInfoForApplicationRequest(componentId);
            }

            return this._resourceInforForApplication;
        }

        /// <summary>
        /// Without an injected function info, the authorization service turns a module id of the
        /// form component#role into a resource URI; for example, P0000004 with role 0111 gives
        /// P0000004#0111.
        /// </summary>
        private ResourceInfo GetResourceInfoForFunction(string componentId, string roleId)
        {
            if (this._resourceInfoForFunction == null)
            {
                string moduleId = componentId + "#" + roleId;
                return ResourceInfo.CreateResourceInfoForNonOrdinalResourceRequest(componentId, this._authorizationService.GenerateResourceUriFromRole(moduleId, componentId), false);
            }

            return this._resourceInfoForFunction;
        }

        /// <summary>
        /// Diese Methode prüft ob der Sicherheitskontext eine ProgrammRecht für die Komponeten mit der ID 'strComponentID hat
        /// </summary>
        /// <param name="strComponentID"></param>
        /// <returns></returns>
        public bool CheckProg(string strComponentID)
        {
            // Without an authorization service no right can be granted, so every check method
            // answers false instead of throwing.
            if (this._authorizationService == null)
            {
                return false;
            }

            // A cached answer, allowed or not, is returned without asking the service or
            // registering the component again.
            if (this._componentProgramAllowedCache.ContainsKey(strComponentID))
            {
                return this._componentProgramAllowedCache[strComponentID];
            }

            // The component and its base modules must be registered with the security manager
            // before IsAllowed can evaluate them; the empty version only matters if the id was not
            // registered yet.
            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            ResourceInfo resInf = this.GetResourceInforForApplication(strComponentID);
            bool result = this._authorizationService.IsAllowed(resInf);

            // The key is checked again so that Add cannot throw ArgumentException for an id
            // already present in the cache.
            if (!this._componentProgramAllowedCache.ContainsKey(strComponentID))
            {
                this._componentProgramAllowedCache.Add(strComponentID , result); 
            }

            return result;
        }

        /// <summary>
        /// Diese Methode prüft ob der Sicherheitskontext eine Berechtigung für eine bestimmte Rolle der Komponente mit der 
        /// ID 'strComponentID' hat
        /// </summary>
        /// <param name="strComponentID"></param>
        /// <param name="strRole"></param>
        /// <returns></returns>
        public bool CheckRole(string strComponentID, string strRole)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            // A role is granted only when the program right is granted too; a cached false from
            // CheckProg ends the check here.
            if (!this.CheckProg(strComponentID))
            {
                return false;
            }

            // CheckProg has already registered the id, so this call only walks the base-module
            // hierarchy again, and every step of that walk is deduplicated.
            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            ResourceInfo resInf = this.GetResourceInfoForFunction(strComponentID, strRole);

            // The role is checked for full access on the function resource, with the principal and
            // context arguments passed as null.
            bool result = this._authorizationService.IsAllowed((TorderelPrincipal)null, resInf, "FullAccess", (Context)null);

            return result;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater' die übergebene 'Rolle' der Komponente mit der ID 'strComponentID' zulässig ist
        /// <param name="Berater">Id des Beraterkontext</param>
        /// <param name="strComponentID">ID der zuprüfenden Komponente</param>
        /// <param name="strRole">Rolle für welche die Berechtigung geprüft werden soll.</param>
        /// <returns>
        /// <c>true</c> wenn für den Beratern die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs--> 
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        public bool CheckOB(int iBerater, string strComponentID, string strRole)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            // Registers the component before IsInRole reads its policies.
            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);

            // Only the requested component is evaluated here; unlike the client and employee
            // overloads, no base modules are added, so only this component's consultant entries
            // and its program right decide.
            IDictionary<string, string> componentRoles = new Dictionary<string, string>();

            componentRoles.Add(strComponentID, strRole);

            bool result = IsInRole(componentRoles, iBerater);

            return result;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater' und 'Mandanten' die übergebene 'Rolle' der Komponente mit der ID 'strComponentID' zulässig ist
        /// <param name="strComponentID">ID der zuprüfenden Komponente</param>
        /// <param name="Berater">Id des Beraterkontext</param>
        /// <param name="Mandant">Id des der Mandant für den die Rolle geprüft werden soll</param>
        /// <param name="strRole">Rolle für welche die Berechtigung geprüft werden soll.</param>
        /// <returns>
        /// <c>true</c> wenn für den Beratern und Mandant die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs -->
        /// wird geworfen, wenn Wert für Mandant außerhalb des gütigen Bereichs -->  
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        public bool CheckOB(int iBerater, int iMandant, string strComponentID, string strRole)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            // Expands the request into the component plus its Lohn and PWS base modules with role
            // 0101, depending on the product and the module tables; ParentComponent.Default adds
            // bases only for listed component-role pairs.
            IDictionary<string, string> componentRoles = this.GetComponentRolesConsultantClient(strComponentID, strRole, ParentComponent.Default);

            bool result = IsInRole(componentRoles, iBerater, iMandant);

            return result;
        }


        /// <summary>
        /// Like the previous overload, but the caller names the parent. LohnBasis adds the Lohn and
        /// PWS bases and PwsBasis adds the PWS base, even for unlisted components; the lookup
        /// rejects some combinations with ArgumentException.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, string strComponentID, string strRole, ParentComponent nukoParent)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            IDictionary<string, string> componentRoles = this.GetComponentRolesConsultantClient(strComponentID, strRole, nukoParent);

            bool result = IsInRole(componentRoles, iBerater, iMandant);

            return result;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater', 'Mandanten' und 'Mitarbeiter' die übergebene 'Rolle' 
        /// der Komponente mit der ID 'strComponentID' zulässig ist
        /// <param name="strComponentID">ID der zuprüfenden Komponente</param>
        /// <param name="Berater">Id des Beraterkontext</param>
        /// <param name="Mandant">Id des der Mandant für den die Rolle geprüft werden soll</param>
        /// <param name="Mitarbeiter">Id des Mitarbeiter für den die Rolle geprüft werden soll</param>
        /// <param name="strRole">Rolle für welche die Berechtigung geprüft werden soll.</param>
        /// <returns>
        /// <c>true</c> wenn für den Beratern und Mandant die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs --> 
        /// wird geworfen, wenn Wert für Mandant außerhalb des gütigen Bereichs -->  
        /// wird geworfen, wenn Wert für Mitarbeiter außerhalb des gütigen Bereichs --> 
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        public bool CheckOB(int iBerater, int iMandant, int iMitarbeiter, string strComponentID, string strRole)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            // Each component maps to a list of roles here, because the Lohn base is checked for
            // both 0101 and the employee role 0102.
            IDictionary<string, IList<string>> componentRoles = this.GetComponentRolesConsultantClientEmployee(strComponentID, strRole, ParentComponent.Default);

            bool result = IsInRole(componentRoles, iBerater, iMandant, iMitarbeiter);

            return result;
        }

        /// <summary>
        /// Employee check with an explicit parent, passed to
        /// GetComponentRolesConsultantClientEmployee with the same parent rules as the client
        /// overload.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, int iMitarbeiter, string strComponentID, string strRole, ParentComponent nukoParent)
        {
            if (this._authorizationService == null)
            {
                return false;
            }

            this.PrvExtendNukoPrincipal(strComponentID, string.Empty, this._authorizationToCheck);

            IDictionary<string, IList<string>> componentRoles = this.GetComponentRolesConsultantClientEmployee(strComponentID, strRole, nukoParent);

            bool result = IsInRole(componentRoles, iBerater, iMandant, iMitarbeiter);

            return result;
        }

        /// <summary>
        /// Registers a further component with its own scopes; like every registration it is skipped
        /// for an id that was already extended. The returned Result reports failure only when no
        /// authorization service exists.
        /// </summary>
        public Result ExtendNuKoPrincipal(De.Torderel.CPWS.Framework.Utils.ConfigDBNet componantToAdd, List<AuthorizationEntryScope> authorizationToCheck)
        {
            return PrvExtendNukoPrincipal((IConfigDBNet)componantToAdd, authorizationToCheck);
        }

        /// <summary>
        /// Only the cached policies are dropped, so IsInRole fetches them again; cached program
        /// answers and registered components are kept.
        /// </summary>
        public void ReloadNukoEntries()
        {
            _componentAuthorizationInfos.Clear();
        }

        /// <summary>
        /// Probes for the compact product by building a config for the compact base id; any
        /// exception during construction counts as absent, and a successful construction counts as
        /// present.
        /// </summary>
        private bool IsLohnCompact()
        {
            ConfigDBNet LohnCompact = null;
            try
            {
                LohnCompact = new ConfigDBNet(new ConfigDBCompSpec(NuKo.LOHN_BASIS_COMPACT_ID, "Data", "1.0"));
            }
            catch { }

            return LohnCompact != null;
        }

        /// <summary>
        /// Tests whether Checkvalue lies in the inclusive range From..To and inverts the answer for
        /// a DENIED entry, so true always means the value passes this entry. A From of '*' means 0;
        /// a To of '*', or an empty To after a '*' From, means int.MaxValue; an empty To with a
        /// numeric From of 0 or more gives the single value From. Example: From 1000, To 2000,
        /// value 1500 gives true for ALLOWED and false for DENIED, while value 2500 gives the
        /// reverse. Bounds that do not parse return false before the inversion, for either state.
        /// </summary>
        private bool CheckRange(string From, string To, int Checkvalue, AuthorizationState AuthState)
        {

            bool OldState;
            int LowerBound = int.MaxValue;
            // Every path that reaches the comparison overwrites these starting values; when
            // TryParse fails it sets the bound to 0, but those paths return at once.
            int UpperBound = -1;

            // check lowerbound
            if (From == "*")
                LowerBound = 0;
            else if (!int.TryParse(From, out LowerBound))
                return false;

            // check upperbound
            if (To == "*" || (From == "*" && To == String.Empty))
                UpperBound = int.MaxValue;
            else if (To == String.Empty && LowerBound >= 0 && LowerBound < int.MaxValue)
                UpperBound = LowerBound;
            else if (!int.TryParse(To, out UpperBound))
                return false;

            // check value to belongs to range
            OldState = (LowerBound <= Checkvalue && UpperBound >= Checkvalue);
            if (AuthState == AuthorizationState.DENIED)
            {
                OldState = !OldState;
            }

            return OldState;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater' die übergebenen 'Rolle' der Komponente mit der ID 'strComponentID' zulässig ist
        /// </summary>
        /// <param name="Berater">Id des zu prüfenden Beraters</param>
        /// <returns>
        /// <c>true</c> wenn für den Berater die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs  --> 
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        private bool IsInRole(IDictionary<string, string> componentRoles, int Berater)
        {
            // The answer becomes true as soon as one component ends with a true state, and stays
            // false only if every component ends false.
            bool result = false;

            // An empty map means no role was requested; the method rejects it instead of answering
            // false.
            if (componentRoles.Count == 0)
            {
                throw new System.ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }
            
            // The consultant number must lie in 1000..9999999; CheckAuthEntry checks the same
            // range again for each entry.
            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            // Resource infos for all components are resolved once before the loop; the lookup by
            // key below needs every component of the map to be present.
            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);

            foreach (var compRole in componentRoles)
            {
                // Each component, base modules included, needs its program right; one missing
                // right makes the whole check false without looking at further components.
                if(!CheckProg(compRole.Key))
                {
                    return false;
                }

                AuthorizationInfo authorizationPolicies;
                // Policies are fetched once per component and kept until ReloadNukoEntries, so
                // repeated checks with other numbers reuse them.
                if (_componentAuthorizationInfos.ContainsKey(compRole.Key))
                {
                    authorizationPolicies = _componentAuthorizationInfos[compRole.Key];
                }
                else
                {
                    // Makes sure the component is registered before its policies are requested.
                    PrvExtendNukoPrincipal(compRole.Key, string.Empty, this._authorizationToCheck);
                    ResourceInfo resInf = resourceInfos[compRole.Key];
                    authorizationPolicies = _authorizationService.GetPolicies(resInf);
                    _componentAuthorizationInfos.Add(compRole.Key, authorizationPolicies);
                }

                // The policy default is the starting state. An ALLOWED default passes unless a
                // DENIED entry rejects the number; a DENIED default needs at least one ALLOWED
                // entry whose range covers it.
                bool defaultState = (authorizationPolicies.DefaultAuthorizationState == AuthorizationState.ALLOWED);

                foreach (AuthEntry entry in authorizationPolicies.AuthorizationEntryCollection)
                {
                    try
                    {
                        // An entry counts if it carries the requested role, or the global role
                        // 0000 with a consultant descriptor. An entry for the requested role with
                        // another descriptor type makes CheckAuthEntry throw, which surfaces below
                        // as ArgumentOutOfRangeException.
                        if (compRole.Value == entry.Role || (entry.Role == NuKo.GlobalNukoRole && entry.DataDescription != null && entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantDescriptor))
                        {
                            // Check Entry 
                            if (entry.AuthorizationState == AuthorizationState.ALLOWED)
                            {
                                // ALLOWED entries can only raise the state; once it is true, later
                                // ALLOWED entries are not evaluated, because the || skips the
                                // call.
                                defaultState = defaultState || CheckAuthEntry(entry, Berater).Allowed;
                            }
                            else
                            {
                                // A DENIED entry whose range covers the number rejects at once,
                                // regardless of the default or of other components. Example: a
                                // DENIED entry for 5000..5999 and consultant 5100 make CheckRange
                                // return false, so the method returns false.
                                if (!CheckAuthEntry(entry, Berater).Allowed)
                                {
                                    return false;
                                }
                            }
                            // Check Entry End
                        }
                    }
                    catch (System.ArgumentException argEx)
                    {
                        // ArgumentOutOfRangeException derives from ArgumentException, so both
                        // range errors and descriptor-type errors from CheckAuthEntry arrive here
                        // and are rethrown as ArgumentOutOfRangeException with the original as
                        // inner exception.
                        throw new System.ArgumentOutOfRangeException("Die übergebene Role kann nicht auf Berater geprüft werden", argEx);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as a matching entry without a descriptor, is
                        // wrapped in a plain Exception with the original as inner exception.
                        throw new Exception("Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.", ex);
                    }
                }

                // Accumulates the components as an OR: two components that end with states false
                // and true give true, provided neither was rejected earlier.
                result = result ? true : defaultState;

            }

            return result;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater' und 'Mandanten' die übergebenen 'Rolle' der Komponente mit der ID 'strComponentID' zulässig ist
        /// </summary>
        /// <param name="Berater">Id des zu prüfenden Beraters</param>
        /// <param name="Mandant">Id des Mandanten für dem die rolle geprüft werden soll</param>
        /// <returns>
        /// <c>true</c> wenn für den angefragte Mandant und Berater die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs --> 
        /// wird geworfen, wenn Wert für Mandant außerhalb des gütigen Bereichs -->  
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        private bool IsInRole(IDictionary<string, string> componentRoles, int Berater, int Mandant)
        {
            // Same flow as the consultant-only overload, with the client number validated as well
            // and entries evaluated through the consultant-client CheckAuthEntry.
            bool result = false;

            if (componentRoles.Count == 0)
            {
                throw new System.ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }

            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            // Client numbers must lie in 1..99999.
            if ((Mandant < 1) || (Mandant > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }

            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);

            foreach (var compRole in componentRoles)
            {
                if (!CheckProg(compRole.Key))
                {
                    return false;
                }

                AuthorizationInfo authorizationPolicies;
                if (_componentAuthorizationInfos.ContainsKey(compRole.Key))
                {
                    authorizationPolicies = _componentAuthorizationInfos[compRole.Key];
                }
                else
                {
                    PrvExtendNukoPrincipal(compRole.Key, string.Empty, this._authorizationToCheck);
                    ResourceInfo resInf = resourceInfos[compRole.Key];
                    authorizationPolicies = _authorizationService.GetPolicies(resInf);
                    _componentAuthorizationInfos.Add(compRole.Key, authorizationPolicies);
                }

                bool defaultState = (authorizationPolicies.DefaultAuthorizationState == AuthorizationState.ALLOWED);

                foreach (AuthEntry entry in authorizationPolicies.AuthorizationEntryCollection)
                {

                    try
                    {
                        // Here the global role 0000 applies only with a consultant-client
                        // descriptor; an entry for the requested role must also carry that
                        // descriptor type, or CheckAuthEntry throws.
                        if (compRole.Value == entry.Role || (entry.Role == NuKo.GlobalNukoRole && entry.DataDescription != null && entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientDescriptor))
                        {
                            // Check Entry 
                            if (entry.AuthorizationState == AuthorizationState.ALLOWED)
                            {
                                // An ALLOWED entry grants only when both the consultant and the
                                // client number fall inside its ranges.
                                defaultState = defaultState || CheckAuthEntry(entry, Berater, Mandant).Allowed;
                            }
                            else
                            {
                                // A DENIED entry rejects only when both numbers fall inside its
                                // ranges, because CheckAuthEntry ORs the inverted range results.
                                if (!CheckAuthEntry(entry, Berater, Mandant).Allowed)
                                {
                                    return false;
                                }
                            }
                            // Check Entry End
                        }
                    }
                    catch (System.ArgumentException argEx)
                    {
                        throw new System.ArgumentOutOfRangeException("Die übergebene Role kann nicht auf Berater/Mandant geprüft werden", argEx);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.", ex);
                    }
                }

                result = result ? true : defaultState;
            }

            return result;
        }

        /// <summary>
        /// Diese Methode ermittelt ob für den 'Berater', 'Mandanten' und 'Mitarbeiter' die übergebenen 'Rolle'
        /// der Komponente mit der ID 'strComponentID' zulässig ist
        /// </summary>
        /// <param name="Berater">Id des zu prüfenden Beraters</param>
        /// <param name="Mandant">Id des Mandanten für dem die rolle geprüft werden soll</param>
        /// <param name="Mitarbeiter">Id des Mitarbeiter für den die Rolle geprüft werden soll</param>
        /// <returns>
        /// <c>true</c> wenn für den angefragte Mandant und Berater die angefragte Rolle der Komponente zulässig ist 
        /// <c>false</c> in jedem anderen Fall
        /// </returns>
        ///  
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// wird geworfen, wenn die übergebene Role einen nicht zulässigen Wert hat
        ///  wird geworfen, wenn Wert für Berater außerhalb des gütigen Bereichs --> 
        /// wird geworfen, wenn Wert für Mandant außerhalb des gütigen Bereichs -->  
        /// wird geworfen, wenn Wert für Mitarbeiter außerhalb des gütigen Bereichs --> 
        /// </exception>
        /// <exception cref="System.Exception">
        /// wird geworfen, wenn bei der Auswertung der Einträge der Nutzungskontrolle ein Fehler auftritt
        /// </exception>
        private bool IsInRole(IDictionary<string, IList<string>> componentRoles, int Berater, int Mandant, int PNr)
        {
            // Validates consultant, client and employee numbers, then walks each component like
            // the other overloads. The differences are that a component may be checked for several
            // roles and that entries may carry either a consultant-client or a
            // consultant-client-employee descriptor.
            bool result = false;

            if (componentRoles.Count == 0)
            {
                throw new System.ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }

            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            if ((Mandant < 1) || (Mandant > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }

            // Employee numbers must lie in 1..99999 here.
            if ((PNr < 1) || (PNr > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "PNr");
            }

            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);

            foreach (var compRole in componentRoles)
            {
                if (!CheckProg(compRole.Key))
                {
                    return false;
                }

                AuthorizationInfo authorizationPolicies;
                if (_componentAuthorizationInfos.ContainsKey(compRole.Key))
                {
                    authorizationPolicies = _componentAuthorizationInfos[compRole.Key];
                }
                else
                {
                    PrvExtendNukoPrincipal(compRole.Key, string.Empty, this._authorizationToCheck);
                    ResourceInfo resInf = resourceInfos[compRole.Key];
                    authorizationPolicies = _authorizationService.GetPolicies(resInf);
                    _componentAuthorizationInfos.Add(compRole.Key, authorizationPolicies);
                }

                bool defaultState = (authorizationPolicies.DefaultAuthorizationState == AuthorizationState.ALLOWED);

                foreach (AuthEntry entry in authorizationPolicies.AuthorizationEntryCollection)
                {

                    try
                    {
                        // An entry counts when its role is one of the roles listed for the
                        // component, or when it has the global role with either descriptor type;
                        // for the Lohn base this takes in entries for both 0101 and 0102.
                        if (compRole.Value.Contains(entry.Role) || (entry.Role == NuKo.GlobalNukoRole && entry.DataDescription != null && (entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientEmployeeDescriptor || entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientDescriptor)))
                        {
                            // Check Entry 
                            if (entry.AuthorizationState == AuthorizationState.ALLOWED)
                            {
                                // The descriptor type picks the check: a consultant-client
                                // descriptor ignores the employee number, while an employee
                                // descriptor also tests the employee range.
                                if (entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientDescriptor)
                                {
                                    result |= defaultState || CheckAuthEntry(entry, Berater, Mandant).Allowed;
                                }
                                else
                                { //Check for ConsultantClientEmployee
                                    result |= defaultState || CheckAuthEntry(entry, Berater, Mandant, PNr).Allowed;
                                }
                            }
                            else
                            {
                                if (entry.DataDescription.DataType == Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientDescriptor)
                                {
                                    result = CheckAuthEntry(entry, Berater, Mandant).Allowed;
                                }
                                else
                                { //Check for ConsultantClientEmployee
                                    result = CheckAuthEntry(entry, Berater, Mandant, PNr).Allowed ;
                                }

                                // A DENIED entry that covers the numbers ends the whole check with
                                // false.
                                if (!result)
                                {
                                    return false;
                                }
                            }
                            // Check Entry End
                        }
                    }
                    catch (System.ArgumentException argEx)
                    {
                        throw new System.ArgumentOutOfRangeException("Die übergebene Role kann nicht auf Berater/Mandant/Personalnummer geprüft werden", argEx);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.", ex);
                    }
                }

                result = result ? true : defaultState;
            }

            return result;
        }

        /// <summary>
        /// Interne Hilfsklasse zur Rueckgabe eines Ergeibnisses aus CheckAuthEntry. Hier kann zuesaetzlich zum Wert in Allowed
        /// auch noch ein autoritie State mitgegeben werden
        /// </summary>
        private class CheckAuthorizationEntriesResult
        {
            /// <summary>
            /// Constructior for the CheckAuthorizationEntriesResult
            /// </summary>
            /// <param name="allowed">Value for the property Allowed</param>
            /// <param name="authorizationState">Value for the property AuthorizationState.</param>
            public CheckAuthorizationEntriesResult(bool allowed, AuthorizationState authorizationState)
            {
                this.Allowed = allowed;
                this.AuthorizationState = authorizationState;
            }

            /// <summary>
            /// Allowed is the only property the callers in this class read; the entry's state is
            /// carried alongside it.
            /// </summary>
            public bool Allowed { get; private set; }

            public AuthorizationState AuthorizationState { get; private set; }
        }

        /// <summary>
        /// Berater.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthEntry Entry, int Berater)
        {
            CheckAuthorizationEntriesResult result = null;

            // The number range is validated before the null check, so an out-of-range consultant
            // is reported even for a null entry.
            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            if (Entry == null)
            {
                throw new System.ArgumentException("Entry darf nicht Null sein.", "Entry");
            }

            // Only consultant descriptors can be checked with a single number; any other type
            // throws ArgumentException, which IsInRole rethrows as ArgumentOutOfRangeException.
            switch (Entry.DataDescription.DataType)
            {
                case Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantDescriptor:
                    Torderel.Framework.Security.DataObjectLocking.ConsultantDescriptor desc3 = (Torderel.Framework.Security.DataObjectLocking.ConsultantDescriptor)Entry.DataDescription;
                    // Allowed is the CheckRange result, which is already inverted for a DENIED
                    // entry.
                    result = new CheckAuthorizationEntriesResult(CheckRange(desc3.ConsultantFrom, desc3.ConsultantTo, Berater, Entry.AuthorizationState), Entry.AuthorizationState);
                    break;
                default:
                    throw new System.ArgumentException("Entry.Description muss vom Typ 'ConsultantClientDescriptor' sein.", "Entry");
            }

            return result;
        }

        /// <summary>
        /// Berater, Mandant.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthEntry Entry, int Berater, int Mandant)
        {
            CheckAuthorizationEntriesResult result = null;

            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            if ((Mandant < 1) || (Mandant > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }

            if (Entry == null)
            {
                throw new System.ArgumentException("Entry darf nicht Null sein.", "Entry");
            }

            switch (Entry.DataDescription.DataType)
            {
                case Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientDescriptor:
                    Torderel.Framework.Security.DataObjectLocking.ConsultantClientDescriptor desc3 = (Torderel.Framework.Security.DataObjectLocking.ConsultantClientDescriptor)Entry.DataDescription;
                    // For DENIED entries the inverted results are ORed, so the numbers pass unless
                    // both consultant and client fall inside the entry's ranges. Example: DENIED
                    // consultant 1000..1999 and client 1..50; consultant 1500 with client 80
                    // passes, but with client 20 it is rejected.
                    if (Entry.AuthorizationState == AuthorizationState.DENIED)
                    {
                        result = new CheckAuthorizationEntriesResult(
                            CheckRange(desc3.ConsultantFrom, desc3.ConsultantTo, Berater, Entry.AuthorizationState) || CheckRange(desc3.ClientFrom, desc3.ClientTo, Mandant, Entry.AuthorizationState),
                            Entry.AuthorizationState);
                    }
                    else
                    {
                        // For ALLOWED entries both ranges must contain their number; with the same
                        // ranges, consultant 1500 and client 80 give false.
                        result = new CheckAuthorizationEntriesResult(
                                               CheckRange(desc3.ConsultantFrom, desc3.ConsultantTo, Berater, Entry.AuthorizationState) && CheckRange(desc3.ClientFrom, desc3.ClientTo, Mandant, Entry.AuthorizationState),
                                               Entry.AuthorizationState);
                    }
                    break;

                default:
                    throw new System.ArgumentException("Entry.Description muss vom Typ 'ConsultantClientDescriptor' sein.", "Entry");
            }

            return result;
        }

        /// <summary>
        /// Berater, Mandant, PNr.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthEntry Entry, int Berater, int Mandant, int PNr)
        {
            CheckAuthorizationEntriesResult result = null;

            if ((Berater < 1000) || (Berater > 9999999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }

            if ((Mandant < 1) || (Mandant > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }

            if ((PNr < 0) || (PNr > 99999))
            {
                throw new System.ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "PNr");
            }

            if (Entry == null)
            {
                throw new System.ArgumentException("Entry darf nicht Null sein.", "Entry");
            }
            switch (Entry.DataDescription.DataType)
            {
                case Torderel.Framework.Security.DataObjectLocking.AuthorizationEntryDataType.ConsultantClientEmployeeDescriptor:
                    Torderel.Framework.Security.DataObjectLocking.ConsultantClientEmployeeDescriptor desc3 = (Torderel.Framework.Security.DataObjectLocking.ConsultantClientEmployeeDescriptor)Entry.DataDescription;
                    // The same rule widened to three ranges: a DENIED entry rejects only when
                    // consultant, client and employee all fall inside, and an ALLOWED entry grants
                    // only when all three do.
                    if (Entry.AuthorizationState == AuthorizationState.DENIED)
                    {
                        result = new CheckAuthorizationEntriesResult(
                                                    CheckRange(desc3.ConsultantFrom, desc3.ConsultantTo, Berater, Entry.AuthorizationState) ||
                                                    CheckRange(desc3.ClientFrom, desc3.ClientTo, Mandant, Entry.AuthorizationState) ||
                                                    CheckRange(desc3.EmployeeFrom, desc3.EmployeeTo, PNr, Entry.AuthorizationState),
                                                    Entry.AuthorizationState);
                    }
                    else
                    {
                        result = new CheckAuthorizationEntriesResult(
                                                    CheckRange(desc3.ConsultantFrom, desc3.ConsultantTo, Berater, Entry.AuthorizationState) &&
                                                    CheckRange(desc3.ClientFrom, desc3.ClientTo, Mandant, Entry.AuthorizationState) &&
                                                    CheckRange(desc3.EmployeeFrom, desc3.EmployeeTo, PNr, Entry.AuthorizationState),
                                                    Entry.AuthorizationState);
                    }
                    break;

                default:
                    throw new System.ArgumentException("Entry.Description muss vom Typ 'ConsultantClientEmployeeDescriptor' sein.", "Entry");
            }

            return result;
        }

        /// <summary>
        /// Registers a configured component under its own id and registry version.
        /// </summary>
        private Result PrvExtendNukoPrincipal(De.Torderel.CPWS.Framework.Utils.IConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck)
        {
            return PrvExtendNukoPrincipal(myComponent.ComponentId, myComponent.RegVersion, authorizationToCheck);
        }

        private Result PrvExtendNukoPrincipal(string ComponentId, string RegVersion, List<AuthorizationEntryScope> authorizationToCheck)
        {
            // Starts as failed; the service check below decides the outcome.
            var result = new Result(false, string.Empty);

            // Without an authorization service nothing is registered and the result carries an
            // error text, but the hierarchy walk below still runs.
            if (this._authorizationService == null)
            {
                result.OpSucceeded = false;
                result.ErrMsg = "NuKo: Authentication Type incorrect or CurrentPrincipal no NukoPrincipal!";
            }
            else
            {

                // Each id is extended once; a repeated call reports success without contacting the
                // security manager.
                if (_extendedNukoPrincipals.Contains(ComponentId))
                {
                    result.OpSucceeded = true;
                }
                else
                {
                    // AuthorizationToCheck verknüpfen
                    var check = authorizationToCheck[0];
                    // Merges the remaining scopes into the first with |; reading index 0 above
                    // requires a non-empty list, and an empty one throws
                    // ArgumentOutOfRangeException.
                    for (int index = 1; index < authorizationToCheck.Count; index++)
                    {
                        check = check | authorizationToCheck[index];
                    }
                    // The principal is extended with an empty second argument and the given
                    // version; since the id is recorded right after, the version of the first
                    // registration is the one that stays.
                    this._securityManager.ExtendPrincipal(ComponentId, string.Empty, RegVersion, check);
                    _extendedNukoPrincipals.Add(ComponentId);

                    result.OpSucceeded = true;
                    
                }
            }

            // Runs on every call, also for ids already registered, so the base modules are walked
            // again; each of them is deduplicated by the same list.
            ExtendPrincipalsInHierarchie(ComponentId);
            return result;
        }

        /// <summary>
        /// Registers the base modules a component depends on, recursing through
        /// PrvExtendNukoPrincipal. In the full product, P0000004 leads to LOHN_BASIS_ID, which is
        /// itself in _PWSComponents and so leads to PWS_BASIS_ID; that id is in no table and ends
        /// the chain. In the compact product, P0000041 leads to LOHN_BASIS_COMPACT_ID and from
        /// there to PWS_BASIS_ID.
        /// </summary>
        private void ExtendPrincipalsInHierarchie(string componentId)
        {
            // Only the Lohn table of the active product applies; P0000011 is in both tables and so
            // reaches the base module of whichever product is present.
            if (this._LohnComponents.ContainsKey(componentId) && !this._isLohnCompact)
            {
                // Base modules are registered with consultant and consultant-client scopes and
                // version 1.0, independent of the scopes the caller chose.
                PrvExtendNukoPrincipal(NuKo.LOHN_BASIS_ID, "1.0", new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.ConsultantClient} );
            }

            if (this._LohnCompactComponents.ContainsKey(componentId) && this._isLohnCompact)
            {
                PrvExtendNukoPrincipal(NuKo.LOHN_BASIS_COMPACT_ID, "1.0", new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.ConsultantClient });
            }

            // The PWS tables are checked regardless of the product flag.
            if (this._PWSComponents.ContainsKey(componentId) || this._PWSCompactComponents.ContainsKey(componentId))
            {
                PrvExtendNukoPrincipal(NuKo.PWS_BASIS_ID, "1.0", new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.ConsultantClient });
            }

        }

        /// <summary>
        /// Fills four fixed tables keyed by component id; each entry carries the id and two role
        /// lists, which the lookups read back through ConsultantClientRoles and
        /// ConsultantClientEmployeeRoles.
        /// </summary>
        private void InitLohnComponentDictionarys()
        {
            this._LohnComponents = new Dictionary<string, ComponentRoles>();
            ComponentRoles comp;

            comp = new ComponentRoles("P0000000", new string[] { "5101" }, new string[] { "8101" });
            this._LohnComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000004", new string[] { "0111" }, new string[] { "0112" });
            this._LohnComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000007", new string[] { "0101" }, new string[] { NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            this._LohnComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000011", new string[] { "8001" }, new string[] { "9001" });
            this._LohnComponents.Add(comp.ComponentId, comp);

            // Dictionary.Add throws on a duplicate key, so each id appears once per table;
            // P0000011 is listed in two different tables, which is allowed.
            this._LohnCompactComponents = new Dictionary<string, ComponentRoles>();
            comp = new ComponentRoles("P0000041", new string[] { "5101" }, new string[] { "8101" });
            this._LohnCompactComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000042", new string[] { "0111" }, new string[] { "0112" });
            this._LohnCompactComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000011", new string[] { "8001" }, new string[] { "9001" });
            this._LohnCompactComponents.Add(comp.ComponentId, comp);

            this._PWSComponents = new Dictionary<string, ComponentRoles>();
            // LOHN_BASIS_ID is itself a PWS module, which is what chains a full-product Lohn
            // component up to the PWS base.
            comp = new ComponentRoles(NuKo.LOHN_BASIS_ID, new string[] { "0101" }, new string[] { NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            this._PWSComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000003", new string[] { "5001" }, new string[] { "8001" });
            this._PWSComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000021", new string[] { "0101", "2001", "2101", "2801", "5001", "5101", "5201", "5301", "5401", "5501", "5601", "5701", "2301", "1A01" , "0801"}, new string[] { "0201", "3801", "1801", "1901" });
            this._PWSComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000053", new string[] { "0101" }, null);
            this._PWSComponents.Add(comp.ComponentId, comp);
            comp = new ComponentRoles("P0000065", new string[] { "0101" }, null);
            this._PWSComponents.Add(comp.ComponentId, comp);

            this._PWSCompactComponents = new Dictionary<string, ComponentRoles>();
            // Likewise, the compact Lohn base is the module that chains compact components up to
            // the PWS base.
            comp = new ComponentRoles(NuKo.LOHN_BASIS_COMPACT_ID, new string[] { "0101" }, new string[] { NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            this._PWSCompactComponents.Add(comp.ComponentId, comp);


        }

        /// <summary>
        /// Builds the component-to-role map that IsInRole evaluates: the requested pair first, then
        /// base modules with role 0101. Example in the full product: P0000004 with nukoParent
        /// LohnBasis gives P0000004 with the requested role, then P0000030 and P0000028 with 0101.
        /// The PWS test then finds P0000004 in no PWS table and, with LohnBasis as parent, adds
        /// nothing.
        /// </summary>
        private IDictionary<string, string> GetComponentRolesConsultantClient(string strComponentID, string strRole, ParentComponent nukoParent)
        {
            // The guard reads literally: in the compact product every component of
            // _LohnCompactComponents is rejected, and in the full product a component of
            // _LohnComponents is rejected when PwsBasis is named as parent.
            if ((this._isLohnCompact && this._LohnCompactComponents.ContainsKey(strComponentID)) ||
                  (!this._isLohnCompact && this._LohnComponents.ContainsKey(strComponentID) && nukoParent == ParentComponent.PwsBasis))
            {
                throw new System.ArgumentException("nukoParent hat für diese Komponente einen unzulässigen Wert. Diese Komponente hat als Parent die Lohn Basis.");
            }

            IDictionary<string, string> result = new Dictionary<string, string>();
            result.Add(strComponentID, strRole);

            // Die IDs der Lohn Basis und PWS Basis werden nur im nicht Compakt Produkt hinzugefügt. 
            if (!this._isLohnCompact)
            {
                // A listed role or LohnBasis as parent adds both the Lohn and the PWS base, each
                // checked for role 0101.
                if ((this._LohnComponents.ContainsKey(strComponentID) && this._LohnComponents[strComponentID].ConsultantClientRoles.Contains(strRole)) ||
                    nukoParent == ParentComponent.LohnBasis)
                {
                    result.Add(NuKo.LOHN_BASIS_ID , "0101");
                    result.Add(NuKo.PWS_BASIS_ID, "0101");
                }
            }

            if (this._isLohnCompact)
            {
                if ((this._LohnCompactComponents.ContainsKey(strComponentID) && this._LohnCompactComponents[strComponentID].ConsultantClientRoles.Contains(strRole)) ||
                    nukoParent == ParentComponent.LohnBasis)
                {
                    result.Add(NuKo.LOHN_BASIS_COMPACT_ID, "0101");
                    result.Add(NuKo.PWS_BASIS_ID, "0101");
                }
            }
            
            // && binds tighter than ||, so PwsBasis as parent adds the PWS base for any component.
            // Otherwise the component must be in the PWS table of the active product with the role
            // listed, and the short-circuit keeps the indexer from running for unlisted ids.
            if (((!this._isLohnCompact && this._PWSComponents.ContainsKey(strComponentID)) || (this._isLohnCompact && this._PWSCompactComponents.ContainsKey(strComponentID))) &&
                    (this._isLohnCompact ? this._PWSCompactComponents : this._PWSComponents)[strComponentID].ConsultantClientRoles.Contains(strRole) ||
                    nukoParent == ParentComponent.PwsBasis)
            {
                result.Add(NuKo.PWS_BASIS_ID, "0101");
            }

            return result;
        }

        /// <summary>
        /// Employee variant, in which each component maps to a list of roles. With LohnBasis as
        /// parent in the full product, P0000007 gives P0000007 with the requested role, P0000030
        /// with 0101 and 0102, and P0000028 with 0101, so base entries for either Lohn role are
        /// evaluated.
        /// </summary>
        private IDictionary<string, IList<string>> GetComponentRolesConsultantClientEmployee(string strComponentID, string strRole, ParentComponent nukoParent)
        {
            // Same parent guard as the client variant.
            if ((this._isLohnCompact && this._LohnCompactComponents.ContainsKey(strComponentID)) ||
                 (!this._isLohnCompact && this._LohnComponents.ContainsKey(strComponentID) && nukoParent == ParentComponent.PwsBasis))
            {
                throw new System.ArgumentException("nukoParent hat für diese Komponente einen unzulässigen Wert. Diese Komponente hat als Parent die Lohn Basis.");
            }

            IDictionary<string, IList<string>> result = new Dictionary<string, IList<string>>();
            result.Add(strComponentID, new [] {strRole});

            // Die IDs der Lohn Basis und PWS Basis werden nur im nicht Compakt Produkt hinzugefügt. 
            if (!this._isLohnCompact)
            {
                if ((this._LohnComponents.ContainsKey(strComponentID) && this._LohnComponents[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole)) || 
                    nukoParent == ParentComponent.LohnBasis)
                {
                    result.Add(NuKo.LOHN_BASIS_ID, new [] { "0101", NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
                    result.Add(NuKo.PWS_BASIS_ID, new[] { "0101" });
                }
            }

            if (this._isLohnCompact)
            {
                if ((this._LohnCompactComponents.ContainsKey(strComponentID) && this._LohnCompactComponents[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole)) ||
                    nukoParent == ParentComponent.LohnBasis)
                {
                    result.Add(NuKo.LOHN_BASIS_COMPACT_ID, new[] { "0101", NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
                    result.Add(NuKo.PWS_BASIS_ID, new[] { "0101" });
                }
            }

            // Same precedence as in the client variant, now testing the employee role list of the
            // active PWS table.
            if (((!this._isLohnCompact && this._PWSComponents.ContainsKey(strComponentID)) || (this._isLohnCompact && this._PWSCompactComponents.ContainsKey(strComponentID))) &&
                (this._isLohnCompact ? this._PWSCompactComponents : this._PWSComponents)[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole) ||
                nukoParent == ParentComponent.PwsBasis)
            {
                result.Add(NuKo.PWS_BASIS_ID, new[] { "0101" });
            }

            return result;
        }

    }
}
