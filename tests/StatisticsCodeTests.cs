/*
 * Runs StatisticsCode on temporary folders, typing a path at its prompt, and checks either the
 * totals it prints or that a bad path is refused.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StatisticsCodeTests
    {
        [Fact]
        public void CountsListedFilesAndTheirLinesInEverySubfolder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "a.cs"), "1\n\n3");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "not counted\n");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "c.xml"), "<a>\n</a>\n");

            var output = CProcessRunner.Run(CProcessRunner.Dotnet("StatisticsCode"), "请输入文件夹路径：", dir + "\n", "代码。");

            // a.cs counts three lines because the blank one is included. c.xml counts two because
            // its trailing newline adds none. That gives 3 + 2 = 5, and b.txt is left out.
            Assert.Contains("共2文件,5行代码。", output);
            Assert.Contains(Path.Combine(dir, "sub", "c.xml"), output);
            Assert.DoesNotContain("b.txt", output);
        }

        [Fact]
        public void AnEmptyOrMissingPathIsRefusedAndAskedAgain()
        {
            var missing = Path.Combine(Path.GetTempPath(), "missing-folder-of-the-tests");

            // The empty entry and the missing folder each get the refusal message followed by a
            // new prompt.
            var output = CProcessRunner.Run(CProcessRunner.Dotnet("StatisticsCode"),
                "请输入文件夹路径：", "\n", "路径不存在！", "", "请输入文件夹路径：", missing + "\n", "路径不存在！", "", "请输入文件夹路径：");

            Assert.DoesNotContain("共", output);
        }
    }
}
