/*
 * One entry of NuKo's module tables: a component id with the consultant-client roles and the
 * consultant-client-employee roles that make a check of the component take in its base modules.
 */
using System.Collections.Generic;

namespace De.Torderel.CPWS.Framework.Utils
{
    public class ComponentRoles
    {
        public string ComponentId { get; private set; }
        public IList<string> ConsultantClientRoles { get; private set; }
        public IList<string> ConsultantClientEmployeeRoles { get; private set; }

        /// <summary>
        /// A null role list is kept as an empty one, so Contains on it answers false.
        /// </summary>
        public ComponentRoles(string componentId, string[] consultantClientRoles, string[] consultantClientEmployeeRoles)
        {
            ComponentId = componentId;
            ConsultantClientRoles = consultantClientRoles ?? new string[0];
            ConsultantClientEmployeeRoles = consultantClientEmployeeRoles ?? new string[0];
        }
    }
}
