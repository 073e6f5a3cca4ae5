using System.IO;
using System.Linq;
using Xunit;

namespace Flexibility.Tests
{
    public class ViewTests
    {
        [Fact]
        public void Extract_icon_saves_the_icon_of_each_document_object()
        {
            var dir = Path.Combine(Path.GetTempPath(), "flexibility-icons-" + System.Guid.NewGuid());
            var c = Run.Component("ExtractIconComponent", "P=" + dir, "R=true");
            Assert.Equal(1, System.Convert.ToInt32(c.Values(0).Single()));
            Assert.True(File.Exists(Path.Combine(dir, "Extract Icon.png")));
            Assert.Contains("Save path is empty.", Run.Component("ExtractIconComponent", "R=true").Errors());
        }
    }
}
