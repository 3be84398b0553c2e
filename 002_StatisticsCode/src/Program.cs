/*
 * Asks for a folder path in an endless console loop, walks that folder and all its subfolders, and
 * prints how many files with a listed extension it found and how many text lines they hold. The
 * two static counters are shared state: StartRead resets them, then the recursive ReadFile adds to
 * them across every folder level.
 */
using System;
using System.Linq;
using System.IO;

namespace StatisticsCode
{
    class Program
    {
        private static int lineCount = 0;
        private static int fileCount = 0;
        /// <summary>
        /// Matching is exact and case-sensitive against FileInfo.Extension, dot included, so "a.cs"
        /// matches but "A.CS" does not.
        /// </summary>
        private static string exts = ".vb,.cs,.html,.aspx,.css,.js,.cshtml,.htm,.config,.xml,.sql,.shtm,.shtml,.ashx";
        // Hidden files are counted; a folder that cannot be read is skipped.
        private static EnumerationOptions options = new EnumerationOptions { AttributesToSkip = 0 };

        static void Main(string[] args)
        {
            Console.WriteLine("仅统计以下格式文件的代码行数：");
            Console.WriteLine(exts);
            // Runs until the process is killed, with a one-second pause between prompts.
            while (true)
            {
                StartRead();
                System.Threading.Thread.Sleep(1000);
            }
        }

        private static void StartRead()
        {
            Console.WriteLine("请输入文件夹路径：");

            var dirPath = Console.ReadLine();

            // Reset before the walk, or totals from an earlier path would carry over.
            lineCount = 0;
            fileCount = 0;

            if (string.IsNullOrWhiteSpace(dirPath))
            {
                Console.WriteLine("路径不存在！");
                return;
            }

            var dir = new System.IO.DirectoryInfo(dirPath);

            if (!dir.Exists)
            {
                Console.WriteLine("路径不存在！");
                return;
            }

            ReadFile(dir);

            Console.WriteLine("共{0}文件,{1}行代码。", fileCount, lineCount);
            
        }

        private static void ReadFile(DirectoryInfo dir)
        {
            if (dir == null)
            {
                return;
            }

            var arrayExt = exts.Split(',');

            // These options do not recurse, so subfolders are walked by the loop below.
            var files = dir.GetFiles("*", options).Where(q=>arrayExt.Contains(q.Extension)).ToList();

            if (files != null && files.Count > 0)
            {
                foreach (var file in files)
                {
                    fileCount++;
                    Console.WriteLine(file.FullName);
                    using (var reader = file.OpenText())
                    {
                        // A last line without a trailing newline still counts, so "a\nb" and
                        // "a\nb\n" both give 2, and an empty file gives 0.
                        while (reader.ReadLine() != null)
                        {
                            lineCount++;
                        }
                    }

                    System.Threading.Thread.Sleep(10);
                }
            }

            var childDirs = dir.GetDirectories("*", options);

            if (childDirs != null && childDirs.Length > 0)
            {
                foreach (var childDir in childDirs)
                {
                    // Depth-first; each call adds to the same static totals.
                    ReadFile(childDir);
                }
            }
        }

    }
}
