/*
 * Checks that ParseCollection turns each "X:Y|text" entry into a phrase placed at X, Y in the
 * configured font size, keeping line breaks, and that an entry without that prefix gives no phrase
 * at 0, 0.
 */
using System.Linq;
using Symphony.AddPagesPlugin;
using Xunit;

namespace Plugins.Tests
{
    public class AddPagesTests
    {
        [Fact]
        public void ParseCollection_ReadsPositionAndTextAtTheFontSize()
        {
            var settings = Symphony.AddPagesPlugin.Properties.Settings.Default;
            // FontSize is application-scoped and has no setter, so the test writes it through the
            // indexer; Reload in finally drops this in-memory value for later tests.
            settings["FontSize"] = 9f;
            try
            {
                var phrases = CustomPhrase.ParseCollection(new[] { "72:700|Dear student", "Plain text", "10:20|Line one\nLine two" }).ToList();

                Assert.Equal(72, phrases[0].X);
                Assert.Equal(700, phrases[0].Y);
                Assert.Equal("Dear student", phrases[0].Phrase.Content);
                Assert.Equal(9, phrases[0].Phrase.Font.Size);

                Assert.Null(phrases[1].Phrase);
                Assert.Equal(0, phrases[1].X);
                Assert.Equal(0, phrases[1].Y);

                Assert.Equal("Line one\nLine two", phrases[2].Phrase.Content);
            }
            finally
            {
                settings.Reload();
            }
        }
    }
}
