using System;
using System.Collections.Generic;
using System.IO;

namespace RunMemtest
{
    /// <summary>
    /// One tester .exe found beside the program, known by the MD5 of its bytes; HashMap.txt maps
    /// that MD5 to a version name.
    /// </summary>
    public class VersionBase
    {
        public VersionBase(FileInfo fileInfo, Dictionary<string, string> verMap)
        {
            FilePath = fileInfo.FullName;
            FileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (FileStream stream = fileInfo.OpenRead())
            {
                MD5 = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }

            string version;
            if (verMap != null && verMap.TryGetValue(MD5, out version))
                Version = version;
        }

        /// <summary>
        /// The MD5 in lower-case hex, as md5sum writes it.
        /// </summary>
        public string MD5 { get; private set; }

        /// <summary>
        /// The name HashMap.txt gives this MD5, or null where it names none.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// The file name without .exe, which is the tester's process name.
        /// </summary>
        public string FileName { get; private set; }

        public string FilePath { get; private set; }
    }
}
