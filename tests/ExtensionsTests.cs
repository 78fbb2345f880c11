/*
 * Checks that an extension's icon key comes from the first supported-format list holding it and is
 * copied to both of the node's image keys. Extensions that are unlisted or differ in case fall
 * back to "Default". It also checks which application lists hold which extensions.
 */
using Box.GlobalLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Box.GlobalLibrary.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void IconKeyComesFromTheFirstListThatHoldsTheExtension()
        {
            ServerExplorerNode node = new ServerExplorerNode("report.xls", "Default");
            Extensions.SetImageForExtension(".xls", node);

            Assert.Equal("Xls", Extensions.GetImageForExtension(".xls"));
            Assert.Equal("Xls", node.ImageKey);
            Assert.Equal("Xls", node.SelectedImageKey);
            // ".mht" is in both the Word and PowerPoint lists, and "Docx" is the key of the list
            // checked first.
            Assert.Equal("Docx", Extensions.GetImageForExtension(".mht"));
        }

        [Theory]
        [InlineData(".unknown")]
        [InlineData(".PDF")]
        public void UnlistedOrUpperCaseExtensionGetsDefault(string extension)
        {
            // The node starts on "Pdf", so seeing "Default" afterwards shows the call resets the
            // key rather than leaving it unchanged.
            ServerExplorerNode node = new ServerExplorerNode("file", "Pdf");
            Extensions.SetImageForExtension(extension, node);

            // ".PDF" falls through because matching is case sensitive and the lists hold
            // ".pdf"-style lower-case entries.
            Assert.Equal("Default", Extensions.GetImageForExtension(extension));
            Assert.Equal("Default", node.ImageKey);
            Assert.Equal("Default", node.SelectedImageKey);
        }

        [Fact]
        public void SupportedFormatListsSayWhichApplicationOpensAFile()
        {
            Assert.Contains(".mht", Extensions.WordSupportedFormats);
            Assert.Contains(".mht", Extensions.PowerpointSupportedFormats);
            Assert.Contains(".csv", Extensions.ExcelSupportedFormats);
            Assert.Contains(".vdx", Extensions.VisioSupportedFormats);
            Assert.Contains(".mpt", Extensions.ProjectSupportedFormats);
            Assert.DoesNotContain(".pdf", Extensions.WordSupportedFormats);
        }
    }
}
