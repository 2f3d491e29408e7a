/*
 * Exercises SiteFormat storage: a sample holding a default-group site and a custom group with
 * custom fields is saved and reopened, read from a bare BinaryFormatter stream, and round-tripped
 * through Json.NET. Other tests overwrite a file, open one that doesn't exist and reject a stream
 * of foreign types. Sample and AssertSample are paired, so a field added to one needs a check in
 * the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using PasswordFormat;
using Xunit;

namespace JPassword.Tests
{
    public class SiteFormatTests : IDisposable
    {
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".database");

        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so each test gets
        /// its own file and leaves none behind.
        /// </summary>
        public void Dispose()
        {
            if (File.Exists(path)) File.Delete(path);
        }

        static SiteFormat Sample()
        {
            SiteFormat sites = new SiteFormat();
            sites.Default.Add(new Site { Name = "mail", Address = "https://mail.example", Login = "me", Password = "mail-secret", Mail = "me@mail.example" });
            Group work = new Group("Work");
            work.Add(new Site { Name = "vpn", Password = "p2", CustomFields = new Dictionary<string, string> { { "PIN", "1234" } } });
            sites.CustomGroups.Add(work);
            return sites;
        }

        static void AssertSample(SiteFormat sites)
        {
            Site mail = sites.Default.GetByName("mail");
            Assert.Equal("https://mail.example", mail.Address);
            Assert.Equal("me", mail.Login);
            Assert.Equal("mail-secret", mail.Password);
            Assert.Equal("me@mail.example", mail.Mail);
            Group work = Assert.Single(sites.CustomGroups);
            Assert.Equal("Work", work.Name);
            // The custom group must not come back flagged IsComon, while the built-in Favorite
            // must.
            Assert.False(work.IsComon);
            Assert.True(sites.Favorite.IsComon);
            Assert.Equal("1234", work.GetByName("vpn").CustomFields["PIN"]);
        }

        [Fact]
        public void SaveThenOpenKeepsGroupsSitesAndCustomFields()
        {
            Sample().Save(path);

            // The password must not appear as plain text in the saved file.
            Assert.DoesNotContain("mail-secret", File.ReadAllText(path));
            AssertSample(SiteFormat.Open(path));
        }

        [Fact]
        public void OpenReadsAFileSavedBeforeEncryption()
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                // Writes the object graph with no wrapping, so Open must also accept an unwrapped
                // stream.
                new BinaryFormatter().Serialize(stream, Sample());
            }

            AssertSample(SiteFormat.Open(path));
        }

        [Fact]
        public void SaveReplacesTheOldFile()
        {
            Sample().Save(path);
            // Saving an empty set over an existing file must leave no trace of the earlier sites.
            new SiteFormat().Save(path);

            Assert.Empty(SiteFormat.Open(path).Default.Sites);
        }

        [Fact]
        public void OpenOfAMissingFileGivesTheTwoBuiltInGroups()
        {
            SiteFormat sites = SiteFormat.Open(path);

            Assert.Equal("groupFavorite", sites.Favorite.Name);
            Assert.Equal("groupDefault", sites.Default.Name);
            Assert.Empty(sites.Default.Sites);
            Assert.Empty(sites.CustomGroups);
        }

        [Fact]
        public void OpenRefusesATypeFromAnotherAssembly()
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                // The list holds Uri, a type from outside the format's own assembly, so Open must
                // throw SerializationException instead of returning the object.
                new BinaryFormatter().Serialize(stream, new List<Uri> { new Uri("http://localhost/") });
            }

            Assert.Throws<SerializationException>(() => SiteFormat.Open(path));
        }

        [Fact]
        public void JsonRoundTripAsTheCloudSyncDoesKeepsGroupsAndSites()
        {
            string json = JsonConvert.SerializeObject(Sample());

            AssertSample(JsonConvert.DeserializeObject<SiteFormat>(json));
        }
    }
}
