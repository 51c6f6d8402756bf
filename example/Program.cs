using System;
using System.IO;
using Common;

namespace Example
{
    /// <summary>
    /// Prints the MD5 and the size of each file named on the command line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            foreach (var path in args)
            {
                if (!File.Exists(path))
                {
                    Console.Error.WriteLine(path + ": no such file");
                    return 1;
                }
                Console.WriteLine("{0}  {1}  {2}", NewC.GetMD5HashFromFile(path), NewC.FormatFileSize(new FileInfo(path).Length), path);
            }
            return 0;
        }
    }
}
