/*
 * Runs the player on the Ads example against the ad service program started in the background, and
 * checks the log for the banner, its beacon, its click and a spoken command; the barcode tests
 * call the library directly in this process. PlayAdsExample picks a free loopback port, starts the
 * service there, waits for its "listening" line and points the player's http_proxy at it, so the
 * player's ad requests reach the service. The service is killed in finally even when the player
 * run throws. The ad-and-speech run is made once through a Lazy and shared by two tests.
 */
using System;
using System.Diagnostics;
using System.Text;
using CielaSpike.Unity.Barcode;
using UnityEngine;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The ad banner against the stand-in ad service (reached as the HTTP proxy), speech control with phrases fed
  /// to the stand-in recogniser on standard input, and the barcode library.
  /// </summary>
  public class AdsSpeechBarcodeTests
  {
    /// <summary>Plays Examples/Ads with input.txt and spoken on standard input; the ad service runs with adServerArgs as http_proxy.</summary>
    private static string PlayAdsExample(string adServerArgs, string spoken)
    {
      int port = PlayerProcess.FreePort();
      // Waits up to 10 s for "listening"; if it never comes the player still runs, and the ad
      // assertions then fail.
      Process server = PlayerProcess.Background("Ads.exe", port + " " + adServerArgs, null, new StringBuilder(), "listening");
      try
      {
        string dir = "Assets/StreamingAssets/Examples/Ads";
        return PlayerProcess.Run(PlayerProcess.PrepareWorkingDirectory(), "player --seconds 7 --draw-log --streaming-assets " + dir + " --input " + dir + "/input.txt",
          spoken, ("http_proxy", "http://127.0.0.1:" + port));
      }
      finally
      {
        server.Kill();
      }
    }

    /// <summary>One run with an ad served and "lights on" spoken, for the banner and the speech test.</summary>
    private static readonly Lazy<string> AdAndSpeech = new Lazy<string>(() => PlayAdsExample("", "lights on"));

    [Fact]
    public void AdBanner_ShowsAdFromServiceSendsBeaconAndClickRunsOpenAdURL()
    {
      string output = AdAndSpeech.Value;
      // The banner is the served GIF at 300 by 250, and the log names its frame 2, so the
      // animation moved on during the 7 s.
      Assert.Contains("[draw] Button (x:0.00, y:0.00, width:300.00, height:250.00) GIF frame 2", output);
      Assert.Contains("Module2DAdBanner Requesting beacon: http://soma.smaato.net/beacon", output);
      Assert.Contains("Beacon response: ok", output);
      Assert.Contains("Application.OpenURL: http://soma.smaato.net/landing", output);
      Assert.Contains("Command ended: openAd in scene Main", output);
    }

    [Fact]
    public void AdBanner_NoAdAvailable_ShowsNothingAndClickOpensNothing()
    {
      // "noad" as the service's argument makes it answer without an ad; the empty phrase gives the
      // recogniser nothing to match.
      string output = PlayAdsExample("noad", "");
      Assert.Contains("Module2DAdBanner No ad available", output);
      Assert.DoesNotContain("GIF frame", output);
      Assert.DoesNotContain("Application.OpenURL", output);
    }

    [Fact]
    public void SpeechKeyword_FiresCommunicationEventTrigger()
    {
      string output = AdAndSpeech.Value;
      Assert.Contains("Command ended: lightsOn in scene Main", output);
      Assert.Contains("Speech synthesis (stand-in voice): The lights are on", output);
      Assert.Contains("[draw] Label (x:0.00, y:300.00, width:600.00, height:50.00) \"Lights on\"", output);
    }

    [Fact]
    public void Barcode_RoundTripsQrCodeAndCode128()
    {
      Texture2D qr = Barcode.GetEncoder(BarcodeType.QrCode, new QrCodeEncodeOptions()).Encode("hello-signage", 200, 200).GetTexture();
      DecodeResult qrResult = Barcode.GetDecoder().Decode(qr);
      Assert.Equal("hello-signage", qrResult.Text);
      Assert.Equal(BarcodeType.QrCode, qrResult.BarcodeType);

      Texture2D code128 = Barcode.GetEncoder(BarcodeType.Code128, new Code128EncodeOptions()).Encode("SIGNAGE-128", 300, 80).GetTexture();
      DecodeResult code128Result = Barcode.GetDecoder().Decode(code128);
      Assert.Equal("SIGNAGE-128", code128Result.Text);
      Assert.Equal(BarcodeType.Code128, code128Result.BarcodeType);
    }

    [Fact]
    public void Barcode_FailuresComeBackAsResultsNotExceptions()
    {
      // Non-digit text for EAN-13 comes back as a failed EncodeResult with a message and no
      // texture, not as a thrown exception.
      EncodeResult bad = Barcode.GetEncoder(BarcodeType.Ean13).Encode("not digits", 200, 100);
      Assert.False(bad.Success);
      Assert.NotEmpty(bad.ErrorMessage);
      Assert.Null(bad.GetTexture());

      // A blank new texture holds no code, so decoding reports failure.
      Assert.False(Barcode.GetDecoder().Decode(new Texture2D(64, 64)).Success);
    }
  }
}
