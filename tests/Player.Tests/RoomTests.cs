using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// Examples/Room, played once with page.txt as the web page against the stand-in Crestron service, codec and
  /// switcher on free loopback ports: room control, adaptation, video conference and the WellaRa contacts.
  /// </summary>
  public class RoomTests : IClassFixture<RoomTests.Run>
  {
    public class Run
    {
      public readonly string Output, Crestron, Codec, Switcher, Contacts;

      public Run()
      {
        string dir = "Assets/StreamingAssets/Examples/Room";
        // Each server gets a free port and its own log builder, and each start waits for the
        // server's "listening" line; only the codec gets two further arguments.
        var servers = new[] { "Crestron", "Codec", "Switcher" }.Select(name =>
        {
          int port = PlayerProcess.FreePort();
          var log = new StringBuilder();
          return (process: PlayerProcess.Background(name + ".exe", port + (name == "Codec" ? " admin secret" : ""), null, log, "listening"), port: port, log: log);
        }).ToArray();
        // The config's three port numbers are swapped for the picked ports in order: 18471 for
        // servers[0], 18472 for the codec, 18473 for the switcher.
        string work = PlayerProcess.PrepareWorkingDirectory(assets => PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets/Examples/Room/config.xml"), s => s
          .Replace("18471", servers[0].port.ToString()).Replace("18472", servers[1].port.ToString()).Replace("18473", servers[2].port.ToString())));
        string contacts = null;
        // inspect reads ContactData.xml after the player ends and before Run deletes the folder,
        // storing it in contacts because the file is gone afterwards.
        Output = PlayerProcess.Run(work, "player --seconds 10 --draw-log --streaming-assets " + dir + " --input " + dir + "/page.txt",
          environment: ("HOME", PlayerProcess.HomeTrustingTestCertificate(work)), inspect: w => contacts = File.ReadAllText(Path.Combine(w, "Assets/StreamingAssets/ContactData.xml")));
        Contacts = contacts;
        // A short pause before killing the servers gives requests sent as the player ended, such
        // as the codec session end, time to reach their logs.
        Thread.Sleep(300);
        string[] logs = servers.Select(s => { s.process.Kill(); return PlayerProcess.Text(s.log); }).ToArray();
        (Crestron, Codec, Switcher) = (logs[0], logs[1], logs[2]);
      }
    }

    private readonly Run _run;

    public RoomTests(Run run)
    {
      _run = run;
    }

    [Fact]
    public void Crestron_SetsAndReadsBackLightMovesCameraWaitsAndHttpErrorReachesOnError()
    {
      Assert.Contains("Crestron: GET /DMXLight/L1/intensity/set?value=100 -> 200", _run.Crestron);
      Assert.Contains("Crestron: GET /DomeCamera/C1/move/left -> 200", _run.Crestron);
      Assert.Contains("Crestron: GET /BusBar/P1/power/get -> 200", _run.Crestron);
      Assert.Contains("[draw] Label (x:0.00, y:0.00, width:600.00, height:40.00) \"Light L1: 100\"", _run.Output);
      Assert.True(PlayerProcess.LineOf(_run.Output, "Command ended: readLight") < PlayerProcess.LineOf(_run.Output, "Command ended: wait"), _run.Output);
      Assert.True(PlayerProcess.LineOf(_run.Output, "Command ended: onDeviceError") >= 0, _run.Output);
    }

    [Fact]
    public void Crestron_OlderClassIsCalledAndOutOfRangeIntensityReachesOnErrorWithoutRequest()
    {
      Assert.Contains("Crestron: GET /Display/D1/startup -> 200", _run.Crestron);
      Assert.True(PlayerProcess.LineOf(_run.Output, "Command ended: screen") >= 0, _run.Output);
      Assert.True(PlayerProcess.LineOf(_run.Output, "Command ended: onRangeError") >= 0, _run.Output);
      Assert.True(PlayerProcess.LineOf(_run.Output, "Command ended: onScreenError") >= 0, _run.Output);
      // The out-of-range value never became a request: no value=300 appears in the server's log.
      Assert.DoesNotContain("value=300", _run.Crestron);
    }

    [Fact]
    public void Adaptation_PageGetsTemplateFilledFromVariables()
    {
      // Reads from the adaptation result line onward; if that line is missing, IndexOf gives -1
      // and Substring throws, failing the test.
      string returned = _run.Output.Substring(_run.Output.IndexOf("[page] Player.WebPageStartAdaptation returned:"));
      Assert.Contains("<value name=\"intensity\">100</value>", returned);
      Assert.Contains("<value>100</value>", returned); // the SetVariable command's value (L1_intensity)
    }

    [Fact]
    public void Videoconference_DialsAndHangsUpInCodecSessionEndedOnQuitAndSwitcherGetsSourceCommand()
    {
      Assert.Contains("session s1 <Command><Dial command =\"True\"><Number item=\"1\">1234</Number></Dial></Command>", _run.Codec);
      Assert.Contains("session s1 <Command><Call><Disconnect><CallId>1</CallId></Disconnect></Call></Command>", _run.Codec);
      // The session end must be the last thing the codec logged.
      Assert.EndsWith("Codec: POST /xmlapi/session/end -> 200 session s1", _run.Codec.TrimEnd()); // sent by OnDestroy when the player ends
      // The verbatim backslash means the switcher's log is expected to show the escape byte
      // written out as text.
      Assert.Contains("Switcher: \\x1b1*1!", _run.Switcher);
    }

    [Fact]
    public void WellaRa_SourceTableListsVideoSourcesAndAddedContactIsInContactData()
    {
      Assert.Contains("[draw] Label (x:0.00, y:80.00, width:300.00, height:40.00) \"HDMI1\"", _run.Output);
      Assert.Contains("<name>Ann Lee</name>", _run.Contacts);
      Assert.Contains("<name>Bob Stone</name>", _run.Contacts);
      Assert.Contains("<telephonenumber>1234</telephonenumber>", _run.Contacts);
    }
  }
}
