/*
 * Plays the scripting example as a separate player process and checks the order and counts of its
 * log lines. ScriptingExampleTests shares one 30 s run, made once by its class fixture and timed
 * with a stopwatch, among four tests. ScriptingTests plays a fresh copy per test after one edit to
 * Main.xml, Expired.xml or the saved preferences, mostly through EditMain, whose Edit asserts the
 * replaced text is present. Both classes pass the same Arguments, so they play the same example.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The scripting example (Assets/StreamingAssets/Examples/Scripting) played once: a function counting a
  /// variable under conditions, a periodic trigger, a language switch, a scene group, a scene outside its
  /// dates, a scene switch and QuitApplication.
  /// </summary>
  public class ScriptingExampleTests : IClassFixture<ScriptingExampleTests.ExampleRun>
  {
    public class ExampleRun
    {
      public readonly string Output;
      public readonly double Seconds;

      public ExampleRun()
      {
        // The time covers copying Assets and the whole play, so it is an upper bound on the
        // player's own run.
        Stopwatch watch = Stopwatch.StartNew();
        Output = PlayerProcess.Play(ScriptingTests.Arguments + " --seconds 30");
        Seconds = watch.Elapsed.TotalSeconds;
      }
    }

    private readonly ExampleRun _run;

    public ScriptingExampleTests(ExampleRun run)
    {
      _run = run;
    }

    private int Line(string text)
    {
      return PlayerProcess.LineOf(_run.Output, text);
    }

    [Fact]
    public void Function_CountsUpWhileConditionHoldsAndShowsBuiltString()
    {
      int one = Line("\"Count:1\""), two = Line("\"Count:2\""), three = Line("\"Count:3\"");
      // Count:0 comes before any increment; three increments and no fourth show the counting
      // stopped at 3.
      Assert.True(Line("\"Count:0\"") < one && one < two && two < three, _run.Output);
      Assert.Equal(-1, Line("\"Count:4\""));
      Assert.Equal(3, _run.Output.Split('\n').Count(l => l.Contains("Command ended: inc in scene Main")));
      Assert.Equal(3, _run.Output.Split('\n').Count(l => l.Contains("Command ended: build in scene Main")));
    }

    [Fact]
    public void PeriodicTrigger_RunsItsCommandEverySecond()
    {
      // At least 4, not an exact count, since the run length depends on when QuitApplication ends
      // it.
      Assert.True(_run.Output.Split('\n').Count(l => l.Contains("Command ended: count in scene Main")) >= 4, _run.Output);
    }

    [Fact]
    public void SetLanguage_ChangesDatabaseText()
    {
      int hello = Line("\"Hello\""), german = Line("Command ended: german in scene Main");
      Assert.True(hello >= 0 && hello < german && german < Line("\"Hallo\""), _run.Output);
    }

    [Fact]
    public void SceneFlow_GroupPlaysThreeTimesSwitchSkipsSceneAndQuitEndsPlayer()
    {
      // Trim drops the trailing \r or spaces that splitting on \n leaves, so lines compare
      // exactly.
      string[] entered = _run.Output.Split('\n').Where(l => l.Contains("Scene entered: ")).Select(l => l.Trim()).ToArray();
      Assert.Equal(new[] { "Main", "A", "B", "A", "Start", "Last" }.Select(n => "[Log] Scene entered: " + n), entered);
      // The player was given 30 s; ending within 20 s shows QuitApplication ended it early.
      Assert.True(_run.Seconds < 20, _run.Output);
      // the validity condition keeps the scene outside its dates from playing
      Assert.True(Line("Scene left: A") >= 0, _run.Output);
      Assert.Equal(-1, Line("Scene entered: Expired"));
    }
  }

  /// <summary>
  /// The scripting example changed in one place: triggers, the saved language and malformed commands.
  /// </summary>
  public class ScriptingTests
  {
    private const string Example = "StreamingAssets/Examples/Scripting";

    internal const string Arguments = "--draw-log --streaming-assets Assets/" + Example;

    private static void EditMain(string assets, string from, string to)
    {
      PlayerProcess.Edit(Path.Combine(assets, Example, "Main", "Main.xml"), from, to);
    }

    [Fact]
    public void CommandStartCommandEndAndVariableChangeTriggers_RunTheirCommands()
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 5", assets =>
      {
        // Three SetConfigParameter commands named started, changed and ended are added to the
        // command list, for the triggers inserted next to run.
        EditMain(assets, "</Commands>", "<Command type=\"SetConfigParameter\" name=\"started\"><param name=\"m\">1</param></Command>"
          + "<Command type=\"SetConfigParameter\" name=\"changed\"><param name=\"m\">2</param></Command>"
          + "<Command type=\"SetConfigParameter\" name=\"ended\"><param name=\"m\">3</param></Command></Commands>");
        // commandStart fires as inc starts, onVariableChange as counterText changes, commandEnd
        // after german ends; each names one of the added commands.
        EditMain(assets, "</Sequence>", "<Trigger type=\"commandStart\" command=\"inc\">started</Trigger>"
          + "<Trigger type=\"onVariableChange\" variablename=\"counterText\">changed</Trigger>"
          + "<Trigger type=\"commandEnd\" command=\"german\">ended</Trigger></Sequence>");
      });

      int started = PlayerProcess.LineOf(output, "Command ended: started in scene Main");
      // started ends before inc does, so it ran as inc started rather than after it.
      Assert.True(started >= 0 && started < PlayerProcess.LineOf(output, "Command ended: inc in scene Main"), output);
      Assert.True(PlayerProcess.LineOf(output, "Command ended: changed in scene Main") >= 0, output);
      Assert.True(PlayerProcess.LineOf(output, "Command ended: german in scene Main") < PlayerProcess.LineOf(output, "Command ended: ended in scene Main"), output);
    }

    [Fact]
    public void SavedLanguage_IsRestoredAtStart()
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 2", assets =>
      {
        Directory.CreateDirectory(Path.Combine(assets, "..", "persistent"));
        // The preferences file lies in persistent, beside Assets; its tab-separated line gives
        // Language the value Deutsch.
        File.WriteAllText(Path.Combine(assets, "..", "persistent", "playerprefs.txt"), "s\tLanguage\tDeutsch\n");
      });

      Assert.True(PlayerProcess.LineOf(output, "\"Hallo\"") >= 0, output);
      Assert.Equal(-1, PlayerProcess.LineOf(output, "\"Hello\""));
    }

    [Fact]
    public void ShowtimeCondition_HoldsInAnyOfItsWindows()
    {
      // The Validity condition becomes a Showtime condition with two windows, 0;0 to 11;59 and
      // from 12;0 with no end; the scene is expected whatever the hour, so at 15;0 the second
      // window alone must hold.
      string output = PlayerProcess.Play(Arguments + " --seconds 20", assets =>
        PlayerProcess.Edit(Path.Combine(assets, Example, "Expired", "Expired.xml"), s => System.Text.RegularExpressions.Regex.Replace(s, "<Condition type=\"Validity\">.*</Condition>",
          "<Condition type=\"Showtime\"><show startTime=\"0;0\" endTime=\"11;59\"/><show startTime=\"12;0\"/></Condition>")));

      Assert.True(PlayerProcess.LineOf(output, "Scene entered: Expired") >= 0, output);
    }

    [Fact]
    public void UnknownCommandType_IsLoggedAndFallbackPlays()
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 4", assets => EditMain(assets, "type=\"IncreaseVariable\"", "type=\"NoSuchCommand\""));

      // The unknown type fails loading the command list, logging the error and the inc command it
      // could not add before the Fallback scene plays.
      int error = PlayerProcess.LineOf(output, "AsyncTask - ERROR: ");
      Assert.True(error >= 0 && output.Contains("Couldn't add command inc in line"), output);
      Assert.True(error < PlayerProcess.LineOf(output, "Scene entered: Fallback"), output);
    }

    [Fact]
    public void UnknownLogicalOperator_MakesConditionLineFalse()
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 4", assets => EditMain(assets, "<LogicalOperator>AND</LogicalOperator>", "<LogicalOperator>XOR</LogicalOperator>"));

      // count still runs, so the player did play; inc never ends, since its condition line with
      // XOR is false.
      Assert.True(PlayerProcess.LineOf(output, "Command ended: count in scene Main") >= 0, output);
      Assert.Equal(-1, PlayerProcess.LineOf(output, "Command ended: inc in scene Main"));
    }

    /// <summary>
    /// The first case deletes the LogicalOperator element; the second adds a SetVolume command with
    /// neither a volume nor a variable child.
    /// </summary>
    [Theory]
    [InlineData("<LogicalOperator>AND</LogicalOperator>", "", "CommandFunction: Couldn't create ConditionLine.")]
    [InlineData("</Commands>", "<Command type=\"SetVolume\" name=\"mute\"></Command></Commands>", "SetVolume command error: No <volume> or <variable> Tag found.")]
    public void IncompleteCommand_IsAParsingError(string from, string to, string error)
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 4", assets => EditMain(assets, from, to));

      Assert.Contains(error, output);
    }
  }
}
