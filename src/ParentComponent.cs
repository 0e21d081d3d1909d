/*
 * The base module a NuKo check names as the component's parent: Default lets the module tables
 * decide, LohnBasis adds the Lohn and PWS base modules, PwsBasis the PWS base module.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
    public enum ParentComponent
    {
        Default,
        LohnBasis,
        PwsBasis
    }
}
