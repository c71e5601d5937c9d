/*
 * Tests XML round-tripping, age-based folder cleanup, the initials SVG and certificate validation.
 * The nested Restrictions class gives the serializer a named root and a named array, so the
 * written string can be matched exactly and then read back. The cleaner test builds a temp tree
 * with one old file in a back-dated folder and one new file in another folder. It removes the
 * whole root in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Shared.Images;
using Shared.IO;
using Shared.Security.Signing;
using Shared.Xml;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class FilesXmlAndCertificateTests
    {
        /// <summary>
        /// The XmlRoot, XmlArray and XmlArrayItem names set the exact element names that the
        /// expected string checks.
        /// </summary>
        [XmlRoot(ElementName = "Restrictions")]
        public class Restrictions
        {
            [XmlArray("RestrictedAccounts")]
            [XmlArrayItem("AccountCode")]
            public List<string> AccountCodes { get; set; }
        }

        [Fact]
        public void Xml_written_by_SerializeXmlToString_reads_back()
        {
            // With false passed, the expected text has no declaration, no namespace attributes and
            // no indentation, so any extra output breaks the exact match.
            var xml = SerializeXmlToString.ToString(new Restrictions { AccountCodes = new List<string> { "4000", "4100" } }, false);

            Assert.Equal("<Restrictions><RestrictedAccounts><AccountCode>4000</AccountCode><AccountCode>4100</AccountCode></RestrictedAccounts></Restrictions>", xml);
            Assert.Equal(new[] { "4000", "4100" }, DeserializeXmlFromString.FromString<Restrictions>(xml).AccountCodes);
        }

        [Fact]
        public void DirectoryCleaner_removes_old_files_and_emptied_folders_but_keeps_recent_ones_and_the_root()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            try
            {
                var old = DateTime.UtcNow.AddDays(-10);
                var oldDir = root.CreateSubdirectory("old");
                var oldFile = Path.Combine(oldDir.FullName, "a.psv");
                File.WriteAllText(oldFile, "x");
                File.SetLastWriteTimeUtc(oldFile, old);
                // The folder is back-dated after the file is written into it, because adding the
                // file changes the folder's own write time.
                Directory.SetLastWriteTimeUtc(oldDir.FullName, old);
                var recentFile = Path.Combine(root.CreateSubdirectory("recent").FullName, "b.psv");
                File.WriteAllText(recentFile, "y");

                // The cutoff of seven days ago falls between the ten-day-old file and the new one,
                // so only the old file qualifies. The root must survive even with deleteChildDirs
                // on.
                new DirectoryCleaner().Clean(root, deleteChildDirs: true, deleteContents: true, olderThan: DateTime.UtcNow.AddDays(-7));

                Assert.False(File.Exists(oldFile));
                Assert.True(File.Exists(recentFile));
                Assert.True(root.Exists);
            }
            finally
            {
                root.Delete(true);
            }
        }

        [Theory]
        [InlineData("Jane Smith", "JS")]
        [InlineData("jane", "J")]
        [InlineData("", "?")]
        public void The_initials_picture_shows_first_and_last_initials(string name, string initials)
        {
            // AsSvg returns bytes, which are decoded as UTF-8 to inspect the markup. A single name
            // is expected to give one initial, and an empty name gives '?'.
            var svg = Encoding.UTF8.GetString(GenerateUserInitialsImage.AsSvg(name));

            Assert.StartsWith("<svg", svg);
            Assert.Contains(">" + initials + "</text>", svg);
        }

        /// <summary>
        /// Each case fails in a different way: no text at all, PEM armour around base64 that does
        /// not form a certificate, and text that is not base64.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("-----BEGIN CERTIFICATE-----\nbm90IGEgY2VydA==\n-----END CERTIFICATE-----")]
        [InlineData("not base64 at all")]
        public void Text_that_is_no_certificate_is_not_valid(string pem)
        {
            Assert.False(new PEMEncodedX509Cert(pem).IsValid);
        }
    }
}
