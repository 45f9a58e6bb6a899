/*
 * Plays the shipped example as a separate player process, as shipped or with one file in the
 * copied Assets edited, and checks the log for scene and command order and for draw calls. Order
 * is checked by comparing the index of the first line holding each message, as found by LineOf.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The player started as "Start player" plays the shipped example from config.xml through
  /// StartUpManager and PlayerBase.
  /// </summary>
  public class PlaybackTests
  {
    [Fact]
    public void Example_PlaysRootSceneSubScenesAndKeyframeCommand()
    {
      string output = PlayerProcess.Play("--seconds 7 --draw-log");

      int mainEntered = PlayerProcess.LineOf(output, "Scene entered: Main");
      int introEntered = PlayerProcess.LineOf(output, "Scene entered: Intro");
      int introLeft = PlayerProcess.LineOf(output, "Scene left: Intro");
      int secondEntered = PlayerProcess.LineOf(output, "Scene entered: Second");
      int keyframeCommand = PlayerProcess.LineOf(output, "Command ended: end in scene Main");
      int mainLeft = PlayerProcess.LineOf(output, "Scene left: Main");
      // Main entered must be found; the chained comparisons then fail if any later line is
      // missing, since its index would be -1.
      Assert.True(mainEntered >= 0, output);
      Assert.True(mainEntered < introEntered && introEntered < introLeft && introLeft < secondEntered, output);
      Assert.True(secondEntered < keyframeCommand && keyframeCommand < mainLeft, output);
      Assert.Contains("[draw] Label (x:0.00, y:0.00, width:800.00, height:100.00) \"Hello from the example presentation\"", output);
      Assert.Contains("[draw] DrawTexture (x:0.00, y:100.00, width:256.00, height:256.00) logo", output);
    }

    [Fact]
    public void LoadingScreenIndicator_IsDrawnAtTheConfiguredPosition()
    {
      // The three-argument Edit asserts config.xml holds </configuration> before inserting the
      // setting, so a changed file fails here; its 100 200 is expected back as the label's x and
      // y.
      string output = PlayerProcess.Play("--seconds 2 --draw-log", assets =>
        PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets", "config.xml"), "</configuration>", "<config name=\"LoadingScreenIndicatorPosition\">100 200</config></configuration>"));

      Assert.Contains("[draw] Label (x:100.00, y:200.00, width:4.00, height:4.00) LoadingTexture", output);
    }

    [Fact]
    public void RootSceneWithPlaybackTwo_IsPlayedAgain()
    {
      // playback="2" in Main.xml makes the root scene play twice within 10 s, so its end command
      // ends twice.
      string output = PlayerProcess.Play("--seconds 10", assets =>
        PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets", "Example", "Main", "Main.xml"), s => s.Replace("playback=\"1\"", "playback=\"2\"")));

      Assert.Equal(2, output.Split('\n').Count(l => l.Contains("Command ended: end in scene Main")));
    }

    [Fact]
    public void MissingRootScene_ReportsErrorAndPlaysFallbackProgram()
    {
      // config.xml then names a root scene called Missing, whose load fails, as the log line
      // checked below shows.
      string output = PlayerProcess.Play("--seconds 6", assets =>
        PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets", "config.xml"), s => s.Replace(">Main<", ">Missing<")));

      int failed = PlayerProcess.LineOf(output, "Loading program failed! Starting fallback program!");
      int fallback = PlayerProcess.LineOf(output, "Scene entered: Fallback");
      Assert.True(failed >= 0, output);
      Assert.True(failed < fallback, output);
      // The fallback is entered exactly once, not restarted.
      Assert.Single(output.Split('\n'), l => l.Contains("Scene entered: Fallback"));
      Assert.Equal(-1, PlayerProcess.LineOf(output, "Scene entered: Main"));
    }
  }
}
