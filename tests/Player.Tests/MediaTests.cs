/*
 * Plays the media example as a separate player process and checks its log, or, for the XML feed,
 * drives the feed loader inside this process with engine frames pumped by hand. Most play tests
 * share one unedited 7 s run through a Lazy; the rest copy Assets, edit config.xml, Main.xml or a
 * media file in the copy, and play that. AssertMoviePlayedWithPause is the shared check of the
 * movie's duration label and its pause, resume, play and end order.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The media example (Assets/StreamingAssets/Examples/Media): a movie through libvlc, the
  /// VideoTexture plugin or the engine's MovieTexture, a sound, an image, an XML feed, a capture
  /// feed, an asset bundle and the media commands.
  /// </summary>
  [Collection("Engine")] // tests here that run the engine in this process do not run beside each other
  public class MediaTests
  {
    private const string Folder = "StreamingAssets/Examples/Media";
    private const string Example = "--draw-log --streaming-assets Assets/" + Folder;

    /// <summary>The unedited example played for 7 s, shared by the tests that need no change.</summary>
    private static readonly Lazy<string> Unedited = new Lazy<string>(() => PlayerProcess.Play("--seconds 7 " + Example));

    /// <summary>The movie's duration, pause until "resumed" and its end as seen in the log.</summary>
    private static void AssertMoviePlayedWithPause(string output)
    {
      // The duration label reads 2 for the 2 s clip.
      Assert.Contains("Label (x:0.00, y:273.00, width:400.00, height:40.00) \"2\"", output);
      int pause = PlayerProcess.LineOf(output, "Command ended: pause in scene Main");
      int resumed = PlayerProcess.LineOf(output, "Command ended: resumed in scene Main");
      int played = PlayerProcess.LineOf(output, "Command ended: play in scene Main");
      int ended = PlayerProcess.LineOf(output, "\"movie ended\"");
      // Requiring pause to be found and each later line to come after the one before also fails
      // when any of them is missing, since LineOf then gives -1.
      Assert.True(pause >= 0 && pause < resumed && resumed < played && played < ended, output);
    }

    [Fact]
    public void DefaultMovie_DurationPauseResumeAndEndTrigger()
    {
      string output = Unedited.Value;
      AssertMoviePlayedWithPause(output);
      Assert.DoesNotContain("[Exception]", output);
    }

    [Theory]
    [InlineData("EnforcedGridCellVLCTexture\">false")] // 005's VideoTexture plugin
    [InlineData("EnforceUnityMovieTexture\">true")]    // the engine's MovieTexture
    public void OtherMoviePaths_PlayTheClipOnceByConfig(string config)
    {
      string output = PlayerProcess.Play("--seconds 7 " + Example, assets =>
      {
        // With "EnforceUnityMovieTexture\">true" the inserted element reads <config
        // name="EnforceUnityMovieTexture">true</config>, placed just before the closing tag.
        PlayerProcess.Edit(Path.Combine(assets, Folder, "config.xml"), s => s.Replace("</configuration>", "<config name=\"" + config + "</config></configuration>"));
        // the same 2 s clip in 4:4:4: 20 frames of three full planes
        using (var clip = File.Create(Path.Combine(assets, Folder, "Main", "clip.y4m")))
        {
          // Each frame is the 6-byte "FRAME\n" marker plus 32 by 24 pixels in three planes, 6 +
          // 2304 = 2310 bytes; at F10:1, ten frames a second, 20 frames last 2 s.
          byte[] header = System.Text.Encoding.ASCII.GetBytes("YUV4MPEG2 W32 H24 F10:1 Ip A1:1 C444\n"), frame = new byte[6 + 32 * 24 * 3];
          System.Text.Encoding.ASCII.GetBytes("FRAME\n").CopyTo(frame, 0);
          clip.Write(header, 0, header.Length);
          for (int i = 0; i < 20; i++) clip.Write(frame, 0, frame.Length);
        }
      });
      AssertMoviePlayedWithPause(output);
      // Distinct folds the identical draw line repeated frame after frame into one, so exactly one
      // distinct drawn "movie ended" line may appear.
      Assert.Single(output.Split('\n').Where(l => l.Contains("\"movie ended\"") && l.Contains("[draw]")).Distinct());
    }

    [Fact]
    public void SoundEndsImageTakesItsSizeFeedCaptureAndBundleLoad()
    {
      string output = Unedited.Value; // its first 2 s
      int sound = PlayerProcess.LineOf(output, "Command ended: playSound in scene Main");
      Assert.True(sound >= 0 && sound < PlayerProcess.LineOf(output, "Command ended: pause in scene Main"), output);
      // 48 by 32 is the size the drawn image takes from its file.
      Assert.Contains("width:48.00, height:32.00) pic", output);
      Assert.Contains("Loading XML-Feed", output);
      Assert.Contains("width:1280.00, height:-720.00) ", output); // capture input 1, flipped
      Assert.Contains("visible True holds box(Clone)(Clone)", output);      // the bundle's cube
    }

    [Fact]
    public void TextFileAsImage_DrawsTheEnginesPlaceholder()
    {
      // A text file under an image name cannot be decoded, so the engine's 8 by 8 placeholder is
      // drawn at its size.
      string output = PlayerProcess.Play("--seconds 3 " + Example, assets => File.WriteAllText(Path.Combine(assets, Folder, "Main", "pic.png"), "text"));
      Assert.Contains("width:8.00, height:8.00) pic", output);
    }

    [Theory]
    [InlineData("clip.y4m", "Main: Could not find video file:")]
    [InlineData("beep.wav", "Main: Could not load audio file.")]
    public void MissingMedia_MediaNotFoundStopsTheSceneAndFallbackPlays(string file, string error)
    {
      // With clip.y4m, Main.xml's >clip.y4m< becomes >missingclip.y4m<, a name with no file behind
      // it.
      string output = PlayerProcess.Play("--seconds 3 " + Example, assets => PlayerProcess.Edit(Path.Combine(assets, Folder, "Main", "Main.xml"), s => s.Replace(">" + file + "<", ">missing" + file + "<")));
      int notFound = PlayerProcess.LineOf(output, error);
      // A missing Fallback entry gives -1, so this fails too.
      Assert.True(notFound >= 0 && notFound < PlayerProcess.LineOf(output, "Scene entered: Fallback"), output);
    }

    [Fact]
    public void XmlFeed_FillsItsChannelItems()
    {
      string feed = Path.Combine(PlayerProcess.RepositoryRoot(), "Assets", "StreamingAssets", "Examples", "Media", "Main", "feed.xml");
      // The engine runs in this process: a Coroutiner component hosts the load coroutine and
      // EngineHost.Frame advances it, at most 10 frames, stopping early once IsLoaded is true.
      var coroutines = new UnityEngine.GameObject("Feed").AddComponent<Coroutiner>();
      var xmlFeed = new XMLFeed();
      coroutines.StartCoroutine(xmlFeed.Load(feed));
      for (int frame = 0; frame < 10 && !xmlFeed.IsLoaded(); frame++)
        UnityEngine.EngineHost.Frame();

      var items = xmlFeed.GetChannelList().Single().ChannelItems;
      Assert.Equal(new[] { "First item", "Second item" }, items.Select(i => i["title"]).ToArray());
      // of two category elements, in an item or in the channel, the last
      Assert.Equal("Local", items[0]["category"]);
      Assert.Equal("Demo", xmlFeed.GetChannelList().Single().ChannelAttributes["category"]);
    }

    [Fact]
    public void XmlFeed_FailedOrEmptyLoadEndsAndTheFeedCanBeLoadedAgain()
    {
      string folder = Path.Combine(PlayerProcess.RepositoryRoot(), "Assets", "StreamingAssets", "Examples", "Media", "Main");
      string empty = Path.GetTempFileName();
      var coroutines = new UnityEngine.GameObject("Feed").AddComponent<Coroutiner>();
      Action<XMLFeed, string> load = (feed, path) =>
      {
        coroutines.StartCoroutine(feed.Load(path));
        // Always 10 frames, whether the load finished or not; the asserts after it judge the
        // result.
        for (int frame = 0; frame < 10; frame++)
          UnityEngine.EngineHost.Frame();
      };

      var emptyFeed = new XMLFeed();
      load(emptyFeed, empty);
      // An empty file still counts as loaded, so the load ends instead of staying pending.
      Assert.True(emptyFeed.IsLoaded());
      var xmlFeed = new XMLFeed();
      load(xmlFeed, Path.Combine(folder, "missing.xml"));
      load(xmlFeed, Path.Combine(folder, "feed.xml"));
      // The failed load of missing.xml leaves the same feed able to load again, giving the file's
      // two items.
      Assert.Equal(2, xmlFeed.GetChannelList().Single().ChannelItems.Count);
      File.Delete(empty);
    }
  }
}
