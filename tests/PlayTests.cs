using WellaZo;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void J1_TapsHopForwardTowardTheTappedSideAndWrapAtTheEdge()
    {
        Play();
        Run("tap right", "wait 0.4");
        Assert.Equal(new[] { 2, 1 }, Player.LocalPos);
        Run("tap right", "wait 0.4");
        Assert.Equal(new[] { 0, 2 }, Player.LocalPos);
        Assert.Equal(new Vector3(-3f, 0f, 6f).ToString(), Player.transform.position.ToString());
        Assert.Equal("2", UI.distanceText.text);
    }
}
