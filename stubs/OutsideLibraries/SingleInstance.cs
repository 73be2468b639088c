// Stand-in for the SingleInstance library, which no package registry serves. Run is true for the
// first running instance of the program and false while another one runs. Under Mono a named
// Mutex is not shared between processes, so the first instance holds a lock on a file named after
// the program in the temporary folder; the system lets it go when that process ends.
using System;
using System.IO;
using System.Reflection;

namespace SingleInstance
{
    public static class SingleApplication
    {
        private static FileStream lockFile;

        public static bool Run()
        {
            string path = Path.Combine(Path.GetTempPath(), Assembly.GetEntryAssembly().GetName().Name + ".instance");
            FileStream file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                file.Lock(0, 1);
            }
            catch (IOException)
            {
                file.Dispose();
                return false;
            }
            lockFile = file;
            return true;
        }
    }
}
