using System.IO;
using UnityEngine;

namespace AssetsCore
{
    public static class FileUtil  {

        public static string StreamingPath(string fileName)
        {
            return Path(Application.streamingAssetsPath + "/" + fileName);
        }

        public static string Path(string path)
        {
#if UNITY_WP8
            return path.Replace('/', '\\');
#else
            return path;
#endif
        }

        public static void WriteAllBytes(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }

        public static void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }


    }

   
}
