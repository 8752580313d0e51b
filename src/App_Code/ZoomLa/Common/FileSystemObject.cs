/*
 * Wraps folder checks and creation; IsExist ignores method and only tests for a folder, and
 * CreateFileFolder also creates any missing parent folders.
 */
using System.IO;

namespace ZoomLa.Common
{
    public enum FsoMethod
    {
        Folder
    }

    public static class FileSystemObject
    {
        public static bool IsExist(string path, FsoMethod method)
        {
            return Directory.Exists(path);
        }

        public static void CreateFileFolder(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
