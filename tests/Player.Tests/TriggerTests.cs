using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The triggers example (Assets/StreamingAssets/Examples/Triggers) played once with its input file: keyEvent,
  /// anyInput, uiFlow, moduleEvent and onError each run their command.
  /// </summary>
  public class TriggerTests
  {
    [Fact]
    public void Example_KeyAnyInputFlowModuleAndErrorTriggersRunTheirCommands()
    {
      const string Example = "Assets/StreamingAssets/Examples/Triggers";
      string output = PlayerProcess.Run(PlayerProcess.PrepareWorkingDirectory(),
        "player --seconds 5 --draw-log --streaming-assets " + Example + " --input " + Example + "/input.txt");

      foreach (string command in new[] { "showKey", "showInput", "showFlow", "showModule", "showError" })
        Assert.Contains("Command ended: " + command + " in scene Main", output);
      // key B (1.5 s) is any input but not the keyEvent "a", which matches the upper-case key A (2 s)
      int input = PlayerProcess.LineOf(output, "\"Input seen\"");
      Assert.True(input >= 0 && input < PlayerProcess.LineOf(output, "\"Key A pressed\""), output);
    }
  }
}
