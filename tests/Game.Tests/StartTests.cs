/*
 * Checks that Continue on the title screen moves to Init, destroys the title object and brings up
 * the managers.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartingSceneContinueLoadsInit()
    {
        Boot.Start();
        StartingScene start = Object.FindObjectOfType<StartingScene>();
        Assert.Equal("StartingScene", Player.Scene);
        Assert.NotNull(start);

        Player.Step();
        start.ClickToContinueGame();
        Player.Step();

        Assert.Equal("Init", Player.Scene);
        // Unity's overloaded == treats a destroyed object as null, which Assert.Null would not
        // detect.
        Assert.True(start == null);
        Assert.NotNull(GameObject.Find("Managers"));
    }
}
