/*
 * Plays the UI example and checks the text of its draw log and command messages, mostly by
 * comparing line positions so that one event is proven to come before another. Tests that change
 * the example pass an edit action that receives the assets folder and rewrites config.xml or
 * Main.xml, or writes an input file, before the run. PlayWithController joins three such edits: it
 * adds a Controller config entry, sets the root playlist and writes the replayed input. Inputs are
 * lines of time, action and arguments, such as "2 click 100 56" for a click at x 100, y 56 after
 * two seconds.
 */
using System.IO;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The UI example (Assets/StreamingAssets/Examples/UI) played with its input file: modules drawn through the
  /// layout engine and the GC2d renderer, answering the replayed mouse and keyboard.
  /// </summary>
  public class UITests
  {
    /// <summary>
    /// Relative to the assets folder: the command line prefixes "Assets/", while edits combine it
    /// with the assets path they are given.
    /// </summary>
    private const string Example = "StreamingAssets/Examples/UI";

    private const string Arguments = "--draw-log --streaming-assets Assets/" + Example;

    [Fact]
    public void Example_ClickTabReturnSliderListTableSetTextFadeAndMove()
    {
      // The replayed events from the example's own input file drive every step checked below
      // within the 8 seconds.
      string output = PlayerProcess.Play(Arguments + " --seconds 8 --input Assets/" + Example + "/input.txt");

      // the click on OK runs its uiClick command, which sets the status text
      int ok = PlayerProcess.LineOf(output, "Command ended: okClicked in scene Main");
      // The ok >= 0 check rejects a run where the command message is absent, which the ordering
      // comparison alone would let pass.
      Assert.True(ok >= 0 && ok < PlayerProcess.LineOf(output, "\"OK clicked\""), output);
      // Tab moves the focus from okButton to otherButton along the UI flow, Return clicks it
      int other = PlayerProcess.LineOf(output, "Command ended: otherClicked in scene Main");
      Assert.True(ok < other && other < PlayerProcess.LineOf(output, "\"Other clicked\""), output);
      // the click on the slider sets the bound variable, shown by the text
      Assert.Contains("[draw] Slider (x:50.00, y:200.00, width:400.00, height:40.00) 50", output);
      // The text "50" must be drawn after showVolume ends, so the label shows the value the slider
      // click stored.
      Assert.True(PlayerProcess.LineOf(output, "Command ended: showVolume") < PlayerProcess.LineOf(output, "height:40.00) \"50\""), output);
      // list entries and table rows from their sources, clicked where the scroll views draw them
      Assert.Contains("\"Banana\" off", output);
      Assert.Contains("[draw] Toggle (x:50.00, y:340.00, width:270.00, height:40.00) \"Banana\" on", output);
      Assert.True(PlayerProcess.LineOf(output, "Command ended: pickSource") < PlayerProcess.LineOf(output, "height:50.00) \"Camera\""), output);
      // fade and move over frames
      Assert.Matches(@"DrawTexture \(x:1[1-3]\d\d\.\d\d, y:\d+\.\d\d, width:100\.00, height:100\.00\) box alpha:0\.[3-8]", output);
      Assert.Contains("DrawTexture (x:1400.00, y:50.00, width:100.00, height:100.00) box alpha:0.20", output);
    }

    [Theory]
    [InlineData("ImageScreen", "width:1920.00, height:1080.00) box")]
    [InlineData("ImageWithRotatingLoadingIndicator", ") LoadingIndicator2")]
    [InlineData("RotatingImageScreen", "height:4.00) LoadingTexture")]
    [InlineData("RotatingImageWithTextScreen", "width:300.00, height:50.00) \"0")]
    public void LoadingScreenType_IsShownWhileTheSceneLoads(string type, string drawn)
    {
      // No input file: only the loading screen and the scene entry are looked at.
      string output = PlayerProcess.Play(Arguments + " --seconds 3", assets =>
      {
        // The first edit swaps the configured loading screen type for the case's type, so the
        // RotatingImageWithTextScreen case leaves it unchanged; the second fills the empty
        // LoadingScreenImage value with the box image path.
        PlayerProcess.Edit(Path.Combine(assets, Example, "config.xml"), ">RotatingImageWithTextScreen<", ">" + type + "<");
        PlayerProcess.Edit(Path.Combine(assets, Example, "config.xml"), "name=\"LoadingScreenImage\"><", "name=\"LoadingScreenImage\">" + Example + "/Main/box.png<");
      });
      int shown = PlayerProcess.LineOf(output, drawn);
      // Being drawn before Main is entered proves the screen is shown while Main loads.
      Assert.True(shown >= 0 && shown < PlayerProcess.LineOf(output, "Scene entered: Main"), output);
    }

    [Theory]
    [InlineData("WKController", "Button (x:0.00, y:48.00, width:960.00, height:16.00) \"Main\"", "100 56", "Scene entered: Main")]
    [InlineData("URLSwitchController", "\"ChangeUrl\"", null, null)]
    [InlineData("PreviewPlayerController", "Button (x:0.00, y:0.00, width:16.00, height:16.00) \"\"", "8 8", "Scene entered: Main")]
    public void Controller_NamedByConfig_PlaysOnlyWhenItsLayoutButtonIsClicked(string controller, string button, string click, string played)
    {
      // A null click writes an empty input file, so nothing is clicked; otherwise one click
      // happens after two seconds at the given point.
      string output = PlayWithController(controller, click == null ? "" : "2 click " + click + "\n");
      int drawn = PlayerProcess.LineOf(output, button);
      // For URLSwitchController the button must be drawn and no scene may ever be entered; for the
      // others the scene named by played must be entered after the button is drawn.
      Assert.True(drawn >= 0 && (played == null ? !output.Contains("Scene entered") : drawn < PlayerProcess.LineOf(output, played)), output);
    }

    [Fact]
    public void DebugController_SceneNameTypedIntoItsTextFieldIsPlayed()
    {
      // click the field, erase "Type scenename here" (19 characters), type Main, click "Play typed scene"
      string output = PlayWithController("DebugController", "2 click 50 88\n" + string.Concat(System.Linq.Enumerable.Repeat("2.1 key Backspace\n", 19)) + "2.5 text Main\n3 click 40 88\n");
      int typed = PlayerProcess.LineOf(output, "TextField (x:0.00, y:80.00, width:26.00, height:16.00) \"Main\"");
      Assert.True(typed >= 0 && typed < PlayerProcess.LineOf(output, "Scene entered: Main"), output);
      Assert.DoesNotContain("Couldn't open file", output);
    }

    [Fact]
    public void WKController_ShowErrorsDrawsTheLogWithTheLoadErrorInItsTextArea()
    {
      // PLAY config.xml Settings plays the missing root playlist, then ShowErrors is switched on
      string output = PlayWithController("WKController", "2 click 100 40\n3 click 100 56\n", ">Missing<");
      // The log reaches the TextArea with line breaks as literal backslash-n text, so \\n in the
      // verbatim pattern matches a backslash followed by n, while [^\n]* keeps the whole match on
      // one output line.
      Assert.Matches(@"\[draw\] TextArea \(x:0\.00, y:64\.00, [^\n]*\\nError\\nCouldn't open file [^\n]*/Missing/Missing\.xml", output);
    }

    /// <summary>
    /// Relative paths on the command line resolve against the folder that holds Assets, so
    /// input.txt is written to the assets folder's parent.
    /// </summary>
    private static string PlayWithController(string controller, string input, string rootPlaylist = ">Main<") =>
      PlayerProcess.Play(Arguments + " --seconds 4 --input input.txt", assets =>
      {
        // Inserting before the closing tag adds the Controller entry as the last child of the
        // configuration root.
        PlayerProcess.Edit(Path.Combine(assets, Example, "config.xml"), "</configuration>", "<config name=\"Controller\">" + controller + "</config></configuration>");
        // With the default ">Main<" this edit changes nothing; the ShowErrors test passes
        // ">Missing<" so the root playlist names a scene whose file cannot be opened.
        PlayerProcess.Edit(Path.Combine(assets, Example, "config.xml"), ">Main<", rootPlaylist);
        File.WriteAllText(Path.Combine(assets, "..", "input.txt"), input);
      });

    [Theory]
    [InlineData("<Style>", "Main: Name not declared. Line: ")]
    [InlineData("<Style name=\"big\" base=\"nosuchstyle\">", "Main: Base style 'nosuchstyle' of style 'big' not found.")]
    public void StyleWithoutNameOrUnknownBase_FailsTheSceneLoad(string style, string error)
    {
      // The edited style has no name or an unknown base; the error must be reported before the
      // player enters the Fallback scene.
      string output = PlayerProcess.Play(Arguments + " --seconds 3", assets => PlayerProcess.Edit(Path.Combine(assets, Example, "Main/Main.xml"), "<Style name=\"big\">", style));
      int reported = PlayerProcess.LineOf(output, error);
      Assert.True(reported >= 0 && reported < PlayerProcess.LineOf(output, "Scene entered: Fallback"), output);
    }

    [Theory]
    [InlineData("<Module type=\"2D-combobox\" name=\"resolutions\"><layer>0</layer><size><x>300</x><y>40</y></size><position><x>0</x><y>600</y></position></Module>",
      "<Command type=\"SetComboboxEntries\" name=\"once\"><module>resolutions</module><entrylistsource>SupportedResolutions</entrylistsource></Command>")]
    [InlineData("", "<Command type=\"FocusManager\" name=\"once\"><cmd>SetFocus</cmd><scene>Main</scene><element>otherButton</element></Command>")]
    public void CommandThatActsAtOnce_Ends(string module, string command)
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 3", assets =>
      {
        string main = Path.Combine(assets, Example, "Main/Main.xml");
        // An empty module string leaves the modules unchanged, as in the FocusManager case.
        PlayerProcess.Edit(main, "</Modules>", module + "</Modules>");
        PlayerProcess.Edit(main, "</Commands>", command + "</Commands>");
        // The keyframe runs "once" at 0.5 s, so the command must end by itself within the
        // remaining 2.5 seconds of the run.
        PlayerProcess.Edit(main, "</Sequence>", "<Trigger type=\"keyframe\" time=\"0.5\">once</Trigger></Sequence>");
      });
      Assert.Contains("Command ended: once in scene Main", output);
    }

    [Fact]
    public void PauseCommand_EndsOnF5()
    {
      string output = PlayerProcess.Play(Arguments + " --seconds 5 --input input.txt", assets =>
      {
        // F5 comes three seconds after the Pause command starts at the 0.5 s keyframe, still
        // inside the 5-second run.
        File.WriteAllText(Path.Combine(assets, "..", "input.txt"), "3.5 key F5\n");
        string main = Path.Combine(assets, Example, "Main/Main.xml");
        PlayerProcess.Edit(main, "</Commands>", "<Command type=\"Pause\" name=\"waitForF5\"></Command></Commands>");
        PlayerProcess.Edit(main, "</Sequence>", "<Trigger type=\"keyframe\" time=\"0.5\">waitForF5</Trigger></Sequence>");
      });
      Assert.Contains("Command ended: waitForF5 in scene Main", output);
    }

    [Fact]
    public void TabWithoutNeighbour_KeepsTheFocus()
    {
      // The first Tab moves the focus from okButton to otherButton; if the second Tab moved or
      // wrapped the focus, Return would click another button, so otherClicked with no okClicked
      // shows it stayed.
      string output = PlayerProcess.Play(Arguments + " --seconds 5 --input input.txt", assets =>
        File.WriteAllText(Path.Combine(assets, "..", "input.txt"), "3.0 key Tab\n3.3 key Tab\n3.6 key Return\n"));
      Assert.Contains("Command ended: otherClicked in scene Main", output);
      Assert.DoesNotContain("okClicked", output);
    }
  }
}
