/*
 * Starts a backend server process with an edited copy of its data file, plays the Tv example once
 * against it, and keeps both processes' output and the size of one downloaded recording. xUnit's
 * class fixture builds Run a single time and hands the same instance to the constructor of each
 * test, so all seven facts only search text from one shared run. The order inside Run matters: the
 * data file is saved before the server starts, and the server's collected output is read only
 * after the player has finished and the server has been killed or has exited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// Plays Examples/Tv against the stand-in TvBackend (management and download server over TLS on
  /// loopback, trusted through a temporary HOME) once, then checks each job on what both printed.
  /// </summary>
  public class TvBackendTests : IClassFixture<TvBackendTests.Run>
  {
    public class Run
    {
      /// <summary>
      /// Player and Server hold the two processes' collected output; Home is the temporary folder
      /// given to both processes as the HOME variable.
      /// </summary>
      public readonly string Player, Server, Home;
      /// <summary>
      /// Byte size of the recording file as seen by the inspect callback, or -1 when the file did
      /// not exist at that moment.
      /// </summary>
      public readonly long Downloaded;

      public Run()
      {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        string work = PlayerProcess.PrepareWorkingDirectory();
        Home = PlayerProcess.HomeTrustingTestCertificate(work);
        var home = ("HOME", Home);
        XElement data = XElement.Load(Path.Combine(bin, "tvbackend.xml"));
        data.SetAttributeValue("managementPort", 17436);
        data.SetAttributeValue("downloadPort", 17437);
        data.Element("user").SetAttributeValue("Vorname", "Tess");
        // The first tariff element is copied and given tarifId 2, so this run's data has one more
        // tariff than the file it was loaded from; the account test expects "tariff 1 of 3"
        // because of it.
        var third = new XElement(data.Element("tariff"));
        third.SetAttributeValue("tarifId", "2");
        data.Element("option").AddBeforeSelf(third); // after the two tariffs
        data.Save(Path.Combine(work, "tvbackend.xml"));

        var server = new StringBuilder();
        Process backend = PlayerProcess.Background("TvBackend.exe", "\"" + Path.Combine(work, "tvbackend.xml") + "\" \"" + Path.Combine(work, "persistent", "PririVia.db") + "\"",
          Home, server, "listening", home);
        // Stays -1 if the inspect callback never runs.
        long downloaded = -1;
        // The callback writes a captured local instead of the field Downloaded, because C# allows
        // a readonly field to be assigned only directly in the constructor, not inside a lambda.
        Player = PlayerProcess.Run(work, "player --seconds 27 --draw-log --streaming-assets Assets/StreamingAssets/Examples/Tv", environment: home, inspect: w =>
        {
          string file = Path.Combine(Home, "zenlaraData", "rec-102.ts");
          downloaded = File.Exists(file) ? new FileInfo(file).Length : -1;
        });
        Downloaded = downloaded;
        // Kill is called only while the server is still running, and the one-second wait lets it
        // end before its output is read into Server.
        if (!backend.HasExited)
          backend.Kill();
        backend.WaitForExit(1000);
        Server = PlayerProcess.Text(server);
      }
    }

    readonly Run run;
    public TvBackendTests(Run run) { this.run = run; }

    [Fact]
    public void Backend_GoesOnlineLogsInAndSyncsChannelsEpgAndRegistration()
    {
      Assert.Contains("login demo-user accepted", run.Server);
      Assert.Contains("management request 8", run.Server);
      Assert.Contains("management request 9", run.Server);
      Assert.Contains("received list of general channels:2, 2", run.Player);
      Assert.Contains("received list of channelPackages:1", run.Player);
      Assert.Contains("Vorname Tess", run.Player);
      Assert.Contains("\"User: Anna Berg (anna), card M ************0004, tariff 1 of 3\"", run.Player); // a third tariff in this run's data
    }

    [Fact]
    public void ProgramTable_DrawsEpgGrid()
    {
      Assert.Contains("[draw] Label (x:30.00, y:40.00, width:290.00, height:50.00) \"Channel One\"", run.Player);
      Assert.Contains("height:50.00) \"Morning News\"", run.Player);
      Assert.Contains("height:50.00) \"Quiz Night\"", run.Player);
    }

    [Fact]
    public void Recorder_RecordsListsDownloadsAndDeletes()
    {
      Assert.Contains("Record success!", run.Player);
      Assert.Contains("START DOWNLOAD SUCCESS! recshowid: rec-102", run.Player);
      Assert.Matches("receivedDownloadPacket rate: [0-9]+ \\| percent: 100", run.Player);
      Assert.Contains("Received_Delete_Recording, success True, id: rec-102", run.Player);
      // 4 * 4096 bytes means the recording file was complete, not partly written, when the
      // callback looked at it.
      Assert.Equal(4 * 4096, run.Downloaded);
    }

    [Fact]
    public void Devices_AreListed()
    {
      Assert.Contains("\"Device: living-room (Linux)\"", run.Player);
    }

    [Fact]
    public void WrongPassword_GivesTheAuthenticationError()
    {
      Assert.Contains("login demo-user refused", run.Server);
      Assert.Contains("Authentication failed due to: Login failed: wrong user name or password", run.Player);
      Assert.Contains("\"Second wrong login: False\"", run.Player);
    }

    [Fact]
    public void PasswordReset_IsSentOnlyToTheUsersAddress()
    {
      Assert.Contains("password reset for anna@example.org sent", run.Server);
      Assert.Contains("password reset for demo@localhost refused", run.Server);
      Assert.Contains("\"Password reset: True, to demo@localhost: False\"", run.Player);
    }

    [Fact]
    public void Quit_SavesSettings()
    {
      int quit = PlayerProcess.LineOf(run.Player, "Zenlarainterface Quitting");
      // Both lines must exist and quitting must come first; on failure only the last 3000
      // characters are shown, and Math.Max keeps the start index at zero when the output is
      // shorter.
      Assert.True(quit >= 0 && quit < PlayerProcess.LineOf(run.Player, "PririVia/MSServerGroup saveSettings()"), run.Player.Substring(Math.Max(0, run.Player.Length - 3000)));
    }
  }
}
