/*
 * Tests the core types: SocialMediaEntry's argument checks and message preview, the base
 * provider's image download through a minimal TestProvider subclass, and that a provider's name
 * survives binary serialization.
 */
namespace SocialMediaStream.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    using Xunit;

    /// <summary>
    /// Minimal provider with the name "Test" and no updates, whose Fetch exposes GetBitmapFromUrl
    /// to the tests.
    /// </summary>
    [Serializable]
    public class TestProvider : SocialMediaProviderBase
    {
        public TestProvider()
            : base("Test")
        {
        }

        /// <summary>
        /// BinaryFormatter calls this constructor on Deserialize, and it passes the stored data to
        /// the base class.
        /// </summary>
        protected TestProvider(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override IEnumerable<ISocialMediaEntry> GetLast10Updates()
        {
            return new ISocialMediaEntry[0];
        }

        public Bitmap Fetch(string url)
        {
            return GetBitmapFromUrl(url);
        }
    }

    public class CoreTests
    {
        /// <summary>
        /// Each row names the argument expected in ParamName: a null or empty author is reported as
        /// author, a null or empty message as message.
        /// </summary>
        [Theory]
        [InlineData(null, "message", "author")]
        [InlineData("", "message", "author")]
        [InlineData("author", null, "message")]
        [InlineData("author", "", "message")]
        public void EntryRequiresAuthorAndMessage(string author, string message, string parameter)
        {
            var error = Assert.Throws<ArgumentException>(() => new SocialMediaEntry(null, author, message, DateTime.Now, null, null));
            Assert.Equal(parameter, error.ParamName);
        }

        [Fact]
        public void PreviewCutsOnlyMessagesOver144Characters()
        {
            // A 200-character message becomes 141 characters plus "...", 144 in all, while a
            // message of exactly 144 characters is kept whole.
            var preview = new SocialMediaEntry(null, "a", new string('x', 200), DateTime.Now, null, null).MessagePreview;
            Assert.Equal(new string('x', 141) + "...", preview);
            Assert.Equal(new string('y', 144), new SocialMediaEntry(null, "a", new string('y', 144), DateTime.Now, null, null).MessagePreview);
        }

        [Fact]
        public void GetBitmapFromUrlReadsAnImage()
        {
            // The image is written to a temporary file and read back through its file: URI, so no
            // network is needed.
            var path = Path.GetTempFileName();
            using (var image = new Bitmap(3, 2))
            {
                image.Save(path, ImageFormat.Png);
            }

            using (var bitmap = new TestProvider().Fetch(new Uri(path).AbsoluteUri))
            {
                Assert.Equal(new Size(3, 2), bitmap.Size);
            }
        }

        [Fact]
        public void GetBitmapFromUrlGivesNullOnFailure()
        {
            // Mono's libgdiplus gives a broken Bitmap for data that is not an image instead of
            // throwing as .NET Framework does, so only failures before the image is read are checked.
            Assert.Null(new TestProvider().Fetch(new Uri(Path.Combine(Path.GetTempPath(), "missing.png")).AbsoluteUri));
            // A string that is not a URI at all also gives null.
            Assert.Null(new TestProvider().Fetch("not a url"));
        }

        [Fact]
        public void ProviderKeepsItsNameThroughSerialization()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new TestProvider());
            stream.Position = 0;
            Assert.Equal("Test", ((TestProvider)new BinaryFormatter().Deserialize(stream)).Name);
        }
    }
}
