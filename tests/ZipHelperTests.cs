using System.IO;
using Xunit;

namespace NorteNor.Modules.xBlog.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void ZipFolderThenUnZipGivesTheSameFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string source = Path.Combine(root, "skin") + "/";
            Directory.CreateDirectory(source + "css");
            File.WriteAllText(source + "view.html", "<h1>{{ Title }}</h1>");
            File.WriteAllText(source + "css/Style.css", "body{color:red}");
            string zip = Path.Combine(root, "skin.zip");

            Assert.True(new ZipHelper().ZipFileDictory(source, zip, null));
            string target = Path.Combine(root, "out") + "/";
            Directory.CreateDirectory(target + "css");
            new ZipHelper().UnZip(zip, target);

            Assert.Equal("<h1>{{ Title }}</h1>", File.ReadAllText(target + "view.html"));
            Assert.Equal("body{color:red}", File.ReadAllText(target + "css/Style.css"));
            Directory.Delete(root, true);
        }
    }
}
