/*
 * Tests the splash menu and credits scenes. Each test starts a scene through Host, drives it with
 * text commands (slide, click, wait), then checks the shown message, the current scene, console
 * output, the static Engine.Quitting flag or object transforms.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reads the label on the object named "Msg"; if no such object exists, Find returns null and
    /// the test fails with an exception.
    /// </summary>
    static string Msg => GameObject.Find("Msg").GetComponent<Text>().text;

    [Theory]
    [InlineData(0, "Click To Play", "02Level0")]
    [InlineData(1, "Click For Free Play", "LevelScore")]
    [InlineData(2, "Click For Timed Play", "LevelTime")]
    [InlineData(4, "Credits", "LevelCredits")]
    public void LevelSelectThenEnterGame(int value, string message, string scene)
    {
        Host.Start("01Splash");
        Host.Run("slide LevelSelect " + value);
        Assert.Equal(message, Msg);
        Host.Run("click EnterGame");
        Assert.Equal(scene, Scenes.Current);
    }

    [Fact]
    public void RandomPlayPicksALevel()
    {
        Host.Start("01Splash");
        // 2.5 lies between the timed-play value 2 and the credits value 4.
        Host.Run("slide LevelSelect 2.5");
        Assert.Equal("Click For Random Play", Msg);
        Host.Run("click EnterGame");
        // Random play may land on any of the three play scenes, but never on credits.
        Assert.Contains(Scenes.Current, new[] { "02Level0", "LevelScore", "LevelTime" });
    }

    [Fact]
    public void SeeMoreShowsTheStudioPageAndExitQuits()
    {
        Host.Start("01Splash");
        var output = new StringWriter();
        var console = System.Console.Out;
        // Console output is captured only around the SeeMore click and restored before asserting.
        System.Console.SetOut(output);
        Host.Run("click SeeMore");
        System.Console.SetOut(console);
        Assert.Contains("http://www.studio.example/", output.ToString());
        Host.Run("click ExitGame");
        Assert.True(Engine.Quitting);
        // Quitting is static and shared, so it is cleared for later tests.
        Engine.Quitting = false;
    }

    [Fact]
    public void CreditsCelebrateAndLeadBackToTheMenu()
    {
        Host.Start("LevelCredits");
        Assert.Null(GameObject.Find("Fireworks(Clone)"));
        Host.Run("wait 0.5");
        // Half a second in, the fireworks exist and sit on Celebration.
        Assert.Equal(GameObject.Find("Celebration").transform.position, GameObject.Find("Fireworks(Clone)").transform.position);
        Host.Run("click EnterGame");
        Assert.Equal("01Splash", Scenes.Current);
    }

    [Fact]
    public void ATurnedCloudMovesAlongItsOwnRightAxisAndSnapsBack()
    {
        Host.Start("01Splash");
        Transform cloud = GameObject.Find("Cloud").transform, reset = GameObject.Find("CloudReset").transform;
        // A 90-degree z turn points the cloud's right axis along world +y.
        cloud.rotation = Quaternion.Euler(0, 0, 90);
        Vector3 from = cloud.position;
        Host.Run("wait 1");
        Assert.Equal(from.x, cloud.position.x, 2);
        // One second moves it about 7 units up and none sideways.
        Assert.Equal(from.y + 7, cloud.position.y, 1);
        Host.Run("wait 12.5");
        Assert.Equal(0, cloud.rotation.z, 3);
        Assert.Equal(reset.position.y, cloud.position.y, 3);
        // After the snap it has drifted right of the reset point by between 0.1 and 7 units.
        Assert.InRange(cloud.position.x - reset.position.x, 0.1f, 7f);
    }
}
