using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpLoadsTheRecordAndShowsTheMainMenu()
    {
        Play.Start();
        Assert.True(Play.Shown("MainMenuPanel"));
        Assert.NotNull(Play.Game.GetPlayerData());
        Play.NoErrors();
    }
}
