/*
 * What NuKo reads of a component's configuration; ConfigDBNet implements it.
 */
namespace De.Torderel.CPWS.Framework.Utils
{
    public interface IConfigDBNet
    {
        string ComponentId { get; }
        string RegVersion { get; }
    }
}
