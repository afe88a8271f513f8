/*
 * Checks placeholder substitution, an unknown language leaving English in place, and a missing key
 * coming back as is, against the English texts the constructor loads before each test.
 */
using Xunit;

public class LocalisationTests
{
    public LocalisationTests()
    {
        Assert.True(Localisation.LoadLanguage("English"));
    }

    [Fact]
    public void PlaceholdersAreReplacedByTheirValues()
    {
        Assert.Equal("12 / 80 m", Localisation.GetLocaText("level/progress",
            new Placeholder { Name = "%meters%", Value = "12" }, new Placeholder { Name = "%total%", Value = "80" }));
    }

    [Fact]
    public void UnknownLanguageKeepsTheLoadedOne()
    {
        Assert.False(Localisation.LoadLanguage("Klingon"));
        Assert.Equal("Retry", Localisation.GetLocaText("level/retry"));
        Assert.False(Localisation.RequiresFallbackFont);
    }

    [Fact]
    public void MissingKeyGivesTheKey()
    {
        Assert.Equal("level/unknown", Localisation.GetLocaText("level/unknown"));
    }
}
