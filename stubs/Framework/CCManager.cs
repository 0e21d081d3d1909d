/*
 * Stand-in for the framework's CC manager: Globals only stores it.
 */
namespace Torderel.CC.Interfaces
{
    public interface ICCManager
    {
    }

    public class CCManager : ICCManager
    {
    }
}
