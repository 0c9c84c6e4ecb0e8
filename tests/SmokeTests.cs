using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void PassThenDie()
    {
        Launch();
        StartRun();
        PassRing();
        Die();
        Assert.True(Shown(ui.gameOver_Gui.thisPanel));
    }
}
