using System.Globalization;
using Xunit;

namespace Boom3D.Tests
{
    public class LocTests
    {
        [Fact]
        public void LocStrings_UnderALanguageWithoutItsOwnTexts_ReturnsTheEnglishTextFromTheResx()
        {
            // App sets the UI culture from the chosen language before any lookup.
            var previous = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("Cancel", Loc.LocStrings.CancelText);
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }
    }
}
