/*
 * Round-trips a changelog through ChangelogParser. The first test reads it from a file, writes it
 * back with ToXml and parses that text again, then checks that the product metadata, the single
 * changeset's download URL and its one change survive. It then checks that ToHtml output carries
 * the same fields. The second test checks that malformed XML and a missing file both give null.
 */
using System;
using System.IO;
using System.Linq;
using LanleVia.UpdateService.Xml;
using Xunit;

namespace LanleVia.Tests
{
    /// <summary>
    /// Job 15: a changelog read, written as XML and rendered as HTML.
    /// </summary>
    public class ChangelogTests
    {
        private const string ChangelogText =
            "<changelog><metaset><meta name=\"product_name\">Click2CAD</meta><meta name=\"product_latestversion\">2.1.0</meta></metaset>" +
            "<data><changeset><metaset><meta name=\"product_version\">2.1.0</meta><meta name=\"product_published\">2026-11-02</meta>" +
            "<meta name=\"download_url\">http://localhost/c2c.msi</meta></metaset><changes><change><description>Faster downloads</description>" +
            "<severity>High</severity><trackid>C2C-99</trackid><type>Bugfix</type></change></changes></changeset></data></changelog>";

        [Fact]
        public void FileIsParsedWrittenAsXmlAndRenderedAsHtml()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, ChangelogText);
            var changelog = ChangelogParser.FromFile(path);
            // The file is gone from here on, so the later checks rest only on the parsed object
            // and its ToXml text.
            File.Delete(path);

            var reread = ChangelogParser.FromText(changelog.ToXml());
            Assert.Equal("2.1.0", reread.Metaset.Single(m => m.Name == ChangelogMetaName.product_latestversion).Value);
            var changeset = Assert.Single(reread.Data);
            Assert.Equal("http://localhost/c2c.msi", changeset.Metaset.Single(m => m.Name == ChangesetMetaName.download_url).Value);
            Assert.Equal("C2C-99", Assert.Single(changeset.Changes).Trackid);

            var html = changelog.ToHtml();
            Assert.Contains("<html>", html);
            Assert.Contains("Click2CAD", html);
            Assert.Contains("2026-11-02", html);
            // The download URL must appear as an href attribute, so ToHtml renders it as a link
            // and not only as text.
            Assert.Contains("href=\"http://localhost/c2c.msi\"", html);
            Assert.Contains("Bugfix", html);
            Assert.Contains("Faster downloads", html);
        }

        [Fact]
        public void InvalidTextAndMissingFileGiveNull()
        {
            // Text that ends after two opening tags is not well-formed XML.
            Assert.Null(ChangelogParser.FromText("<changelog><data>"));
            Assert.Null(ChangelogParser.FromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));
        }
    }
}
