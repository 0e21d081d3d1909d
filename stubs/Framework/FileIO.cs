/*
 * Stand-in for the framework's file helpers: the one DBAccess calls.
 */
using System.IO;

namespace Torderel.Framework.Log.PContext
{
    public static class FileIO
    {
        public static void EnsureDirectoryExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
