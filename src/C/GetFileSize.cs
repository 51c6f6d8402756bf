/*
 * Adds up the byte length of every file under a folder, descending into all of its subfolders.
 */
using System.IO;

namespace Common.C
{
    /// <summary>
    /// 文件夹大小
    /// </summary>
    public static class GetFileSize
    {
        /// <summary>
        /// 文件夹内全部文件（含子文件夹）的字节数
        /// </summary>
        public static long GetDirectorySpace(string dirPath)
        {
            long length = 0;
            // A folder with no files gives 0; a folder that does not exist throws.
            foreach (var file in new DirectoryInfo(dirPath).GetFiles("*", SearchOption.AllDirectories))
            {
                length += file.Length;
            }
            return length;
        }
    }
}
