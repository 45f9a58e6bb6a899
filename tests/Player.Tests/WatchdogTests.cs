/*
 * Runs the watchdog with the Watchdog example and checks the order of messages in its output, in
 * some tests together with helper server processes started through PlayerProcess.Background.
 * Prepare builds a work folder and rewrites the example's watchdog and player configs: the player
 * executable path, the player's run time and draw log, and two ports, basePort and basePort + 1.
 * Helper servers in these tests use basePort + 2. UseLifeRay returns an extra edit for Prepare
 * that points the watchdog at a local update server and shortens its check interval, and
 * RunWatchdogWithLifeRay starts that server, runs the watchdog and appends the server's output to
 * the result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The watchdog ("Start watchdog") with the example Examples/Watchdog: it starts and supervises its
  /// player, switches programs by timetable, applies update packages of the LifeRay stand-in and
  /// serves remote control to a second player.
  /// </summary>
  public class WatchdogTests
  {
    private const string Example = "Assets/StreamingAssets/Examples/Watchdog";

    /// <summary>A work folder whose watchdog starts this build's player for playerSeconds, on ports from basePort.</summary>
    private static string Prepare(int basePort, int playerSeconds, Action<string> edit = null)
    {
      // The edit action runs last, on the example folder, so test-specific changes are applied to
      // text that already has the new paths and ports.
      return PlayerProcess.PrepareWorkingDirectory(assets =>
      {
        string example = Path.Combine(assets, "StreamingAssets", "Examples", "Watchdog");
        // The replacements depend on literal text in the example's files: string.Replace returns
        // the text unchanged when a pattern is not found, so a changed file makes an edit silently
        // do nothing instead of failing.
        PlayerProcess.Edit(Path.Combine(example, "watchdog_config.xml"), s => s
          .Replace("Start/bin/Debug/net48/Start.exe", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe"))
          .Replace("Examples/Watchdog<", "Examples/Watchdog --seconds " + playerSeconds + " --draw-log<")
          .Replace("25000", (basePort).ToString()).Replace("27015", (basePort + 1).ToString()));
        // The player's config uses basePort and the remote player's config basePort + 1, matching
        // the two ports written into the watchdog config.
        PlayerProcess.Edit(Path.Combine(example, "config.xml"), s => s.Replace("25000", basePort.ToString()));
        PlayerProcess.Edit(Path.Combine(example, "remote", "config.xml"), s => s.Replace("27015", (basePort + 1).ToString()));
        if (edit != null)
          edit(example);
      });
    }

    private static string RunWatchdogWithLifeRay(string work, int port, string zipFolder, int seconds)
    {
      var server = new StringBuilder();
      // The server gets the port it listens on and the folder it serves zip packages from.
      Process liferay = PlayerProcess.Background("LifeRay.exe", port + " \"" + zipFolder + "\"", work, server);
      try
      {
        // The server's output follows the watchdog's in the returned text; the finally block kills
        // the server even when Run throws.
        return PlayerProcess.Run(work, "watchdog --seconds " + seconds + " --streaming-assets " + Example) + server;
      }
      finally
      {
        liferay.Kill();
      }
    }

    private static Action<string> UseLifeRay(int port)
    {
      // Fills the empty web service setting with a local URL and cuts the check interval from 300
      // to 2, so checks happen within the short run.
      return example => PlayerProcess.Edit(Path.Combine(example, "watchdog_config.xml"), s => s
        .Replace("\"LifeRayWebService\"><", "\"LifeRayWebService\">http://127.0.0.1:" + port + "<")
        .Replace("\"LifeRayCheckInterval\">300", "\"LifeRayCheckInterval\">2"));
    }

    [Fact]
    public void Watchdog_StartsPlayer_SwitchesByTimetable_AndRestartsPlayerThatEnded()
    {
      // P2 starts six seconds from now, written as year;month;day and hour;minute;second without
      // zero padding: a current time of 14:59:58 gives StartTime 15;0;4, and the date comes from
      // p2, so a roll past midnight is covered.
      DateTime p2 = DateTime.Now.AddSeconds(6);
      // The StartTime pattern includes the closing tags after it, so only the last program's 0;0;0
      // time is replaced; it requires \n line breaks and this exact indentation in timetable.xml.
      string work = Prepare(25211, 9, example => PlayerProcess.Edit(Path.Combine(example, "outbox", "timetable.xml"), s => s
        .Replace("<StartDate>2099;1;1</StartDate>", "<StartDate>" + string.Join(";", p2.Year, p2.Month, p2.Day) + "</StartDate>")
        .Replace("<StartTime>0;0;0</StartTime>\n    </Programm>\n  </Programms>", "<StartTime>" + string.Join(";", p2.Hour, p2.Minute, p2.Second) + "</StartTime>\n    </Programm>\n  </Programms>")));
      // The watchdog runs 13 s while its player lives 9 s, so the player ends on its own and the
      // watchdog must notice the disconnect and restart it.
      string output = PlayerProcess.Run(work, "watchdog --seconds 13 --streaming-assets " + Example);

      int connected = PlayerProcess.LineOf(output, "Info: Player connected.");
      int p1 = PlayerProcess.LineOf(output, "Scene entered: P1");
      int timetable = PlayerProcess.LineOf(output, "Time reached to switch the programm to: P2");
      int p2Entered = PlayerProcess.LineOf(output, "Scene entered: P2");
      int ended = PlayerProcess.LineOf(output, "Warning: Player disconnected.");
      int restarted = PlayerProcess.LineOf(output, "Player process is not running. Restarting it...");
      // The chain needs every message, each after the one before: connect, P1, timetable switch,
      // P2, disconnect, restart.
      Assert.True(connected >= 0 && connected < p1 && p1 < timetable && timetable < p2Entered, output);
      Assert.True(p2Entered < ended && ended < restarted, output);
    }

    [Fact]
    public void DevelopmentGui_StatusRequestIsAnswered_KilledPlayerIsRestarted()
    {
      string work = Prepare(25261, 11, example =>
      {
        // Switches the gui to Development and adds a simulated web service URL on basePort + 2.
        PlayerProcess.Edit(Path.Combine(example, "watchdog_config.xml"), s => s.Replace("\"gui\">None<", "\"gui\">Development<")
          .Replace("</configuration>", "<LifeRaySimulation><WebserviceURL>http://127.0.0.1:25263</WebserviceURL></LifeRaySimulation></configuration>"));
        // "Send Status Request", "Kill WELSANIAOctopusPlayer", then the dialog's "Kill" (windows sized on the 1024x768 start screen)
        File.WriteAllText(Path.Combine(example, "input.txt"), "8 click 300 98\n9 click 300 220\n9.5 click 340 305\n");
      });
      string output = PlayerProcess.Run(work, "watchdog --seconds 14 --input " + Example + "/input.txt --streaming-assets " + Example);

      int killed = PlayerProcess.LineOf(output, "Warning: Player process killed.");
      // Only lines before the kill are counted, and exactly two PLAYING statuses must be among
      // them; a negative killed makes Take return no lines, so this check fails too.
      string[] beforeKill = output.Split('\n').Take(killed).ToArray();
      Assert.True(beforeKill.Count(l => l.Contains("Info: Player status: PLAYING")) == 2 && killed < PlayerProcess.LineOf(output, "Player process is not running. Restarting it..."), output);
    }

    [Fact]
    public void StandardGuiWrittenInLowerCase_ShowsTheStartErrorInItsWindow()
    {
      // The gui value is written in lower case and the outbox path points to a folder named
      // missing, and the test expects the standard window's Shutdown button to be drawn all the
      // same.
      string work = Prepare(25271, 5, example => PlayerProcess.Edit(Path.Combine(example, "watchdog_config.xml"), s => s
        .Replace("\"gui\">None<", "\"gui\">standard<").Replace("Watchdog/outbox<", "Watchdog/missing<")));
      string output = PlayerProcess.Run(work, "watchdog --seconds 3 --draw-log --streaming-assets " + Example);

      Assert.Contains("[draw] Button (x:312.00, y:300.00, width:400.00, height:16.00) \"Shutdown Watchdog\"", output);
    }

    [Fact]
    public void UpdatePackage_IsDownloadedUnzippedAndTheProgramReloads()
    {
      string work = Prepare(25221, 12, UseLifeRay(25223));
      string output = RunWatchdogWithLifeRay(work, 25223, Path.Combine(work, Example, "updates"), 13);

      Assert.Contains("LifeRay: GET /download/channel/full?playerId=W1 -> 200", output);
      int extracted = PlayerProcess.LineOf(output, "extracting... P1/P1/P1.xml");
      int reloaded = PlayerProcess.LineOf(output, "\"Program P1 updated\"");
      // Extraction of the package's scene file must come before the player reports the reloaded
      // program.
      Assert.True(extracted >= 0 && extracted < reloaded, output);
    }

    [Fact]
    public void UpdatePackageWithBadEntry_IsRejectedAndDeleted()
    {
      string work = Prepare(25231, 12, UseLifeRay(25233));
      string zips = Path.Combine(work, "corrupt");
      Directory.CreateDirectory(zips);
      string zip = Path.Combine(zips, "P1.zip");
      // CompressionLevel.None stores the entry uncompressed, so its text appears verbatim in the
      // archive bytes and can be changed in place.
      using (var archive = new Ionic.Zip.ZipFile())
      {
        archive.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
        archive.AddEntry("P1/P1/P1.xml", "<Scene/>");
        archive.Save(zip);
      }
      // The replacement has the same length as the original text, so all offsets and the stored
      // CRC stay as written while the entry's data no longer matches that CRC.
      File.WriteAllText(zip, File.ReadAllText(zip, Encoding.GetEncoding(28591)).Replace("<Scene/>", "<Scxne/>"), Encoding.GetEncoding(28591));
      // The server serves the damaged package from its own folder instead of the example's updates
      // folder.
      string output = RunWatchdogWithLifeRay(work, 25233, zips, 11);

      Assert.Contains("CRC error in Zipfile entry: P1/P1/P1.xml", output);
      Assert.Contains("Corrupt Update Package received. Resetting update progress. Deleting corrupt package.", output);
      // the periodic check starts again after the rejected package
      Assert.True(output.IndexOf("Performing frequent LifeRay check", output.IndexOf("Corrupt Update Package received")) > 0, output);
      Assert.DoesNotContain("Extracting Update-Package", output);
    }

    [Fact]
    public void RemotePlayer_ControlsWatchdogsPlayer_HostFromCmdbService()
    {
      // Points the remote player's empty CMDBWebService setting at the local lookup server on
      // basePort + 2.
      string work = Prepare(25241, 17, example => PlayerProcess.Edit(Path.Combine(example, "remote", "config.xml"), s => s
        .Replace("\"CMDBWebService\"><", "\"CMDBWebService\">http://127.0.0.1:25243<")));
      var watchdogOutput = new StringBuilder();
      var cmdbOutput = new StringBuilder();
      Process cmdb = PlayerProcess.Background("CMDB.exe", "25243 \"" + Path.Combine(work, Example, "remote", "cmdb.xml") + "\"", work, cmdbOutput);
      // The watchdog runs 19 s; the remote player starts after a 4 s wait and runs 12 s, so its
      // session ends by second 16, inside the watchdog's run.
      Process watchdog = PlayerProcess.Background("Start.exe", "watchdog --seconds 19 --streaming-assets " + Example, work, watchdogOutput);
      string remote;
      try
      {
        System.Threading.Thread.Sleep(4000);
        remote = PlayerProcess.Run(work, "player --seconds 12 --draw-log --streaming-assets " + Example + "/remote");
      }
      finally
      {
        // Only the lookup server is killed; the watchdog is waited for without a timeout and ends
        // after its own --seconds, so its output is complete.
        cmdb.Kill();
        watchdog.WaitForExit();
      }
      string output = remote + watchdogOutput + cmdbOutput;

      Assert.Contains("CMDB: GET /getPlayer/W1 -> 200", output);
      Assert.Contains("Info: Player volume: 40", output);
      Assert.Contains("\"40\"", remote);
      Assert.Contains("\"hello from P1\"", remote);
      Assert.Contains("Sendung program list. Count: 2", output);
      Assert.Contains("[Error] Wrong PlayerID, I'm not the requested player. Requested PlayerID:X9", remote);
      Assert.Contains("\"W1\"", remote);
      Assert.Contains("\"Digital Signage\"", remote);
      Assert.Contains("Command ended: updatePlayers", remote);
      // P2 must be entered by the watchdog's player, searched in the watchdog's output alone.
      Assert.True(PlayerProcess.LineOf(watchdogOutput.ToString(), "Scene entered: P2") >= 0, output);
    }

    [Fact]
    public void WaitForShutdown_LooksUpThePlayerAndWaitsOnItsTimer()
    {
      string work = Prepare(25251, 8);
      // No watchdog is started here, so the remote player's waitForShutdown command starts its
      // timer and the timer does not finish within the 8 seconds.
      string output = PlayerProcess.Run(work, "player --seconds 8 --streaming-assets " + Example + "/remote");

      int started = PlayerProcess.LineOf(output, "Timer started");
      Assert.True(PlayerProcess.LineOf(output, "Command ended: wrongPlayer") < started && started >= 0, output);
      Assert.DoesNotContain("Timer finished", output);
    }

    [Fact]
    public void WaitForShutdownWithoutPlayerID_FailsToLoadTheScene()
    {
      // Removes the playerID element right after the command's opening tag; the pattern must match
      // the file's newline and six-space indentation exactly.
      string work = Prepare(25261, 3, example => PlayerProcess.Edit(Path.Combine(example, "remote", "Remote", "Remote.xml"), s => s
        .Replace("\"waitForShutdown\">\n      <playerID>W1</playerID>", "\"waitForShutdown\">")));
      string output = PlayerProcess.Run(work, "player --seconds 3 --streaming-assets " + Example + "/remote");

      // The scene must fail to load with this error and never be entered.
      Assert.Contains("WaitForShutdown command error: No <playerID> Tag found.", output);
      Assert.DoesNotContain("Scene entered: Remote", output);
    }
  }
}
