using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Player.Tests
{
  /// <summary>
  /// The 3D example (Assets/StreamingAssets/Examples/ThreeD): 3D modules from XML, the compositor's
  /// layers in each output mode, and the iTween-driven 3D commands.
  /// </summary>
  [Collection("Engine")]
  public class ThreeDTests
  {
    private const string Example = "Assets/StreamingAssets/Examples/ThreeD";

    /// <summary>
    /// The first test to read Value starts the six-second run, and the others reuse its output.
    /// </summary>
    private static readonly Lazy<string> SideBySide = new Lazy<string>(() => PlayerProcess.Play("--seconds 6 --streaming-assets " + Example));

    [Fact]
    public void Modules_LightCameraRigGroupAndSkyboxComeFromXml()
    {
      string output = SideBySide.Value;
      // Colour, intensity, range, spot angle and shadow values come straight from the light module
      // in XML.
      Assert.Contains("light sun: Spot color RGBA(1.000, 0.900, 0.800, 1.000) intensity 0.7 range 40 spotAngle 45 shadows Soft 0.5", output);
      Assert.Contains("camera eye in Main: position (0.0, 3.3, -25.0) fov 45 depth 2", output);
      Assert.Contains("background RGBA(0.000, 0.000, 0.200, 1.000) +Module3DCamera", output);
      Assert.True(PlayerProcess.LineOf(output, "camera guiCam in rig") >= 0, output);
      Assert.Contains("Module3DSphere ball in props", output);
      Assert.Contains("Module3DSkybox sky in Main", output);
    }

    [Fact]
    public void Commands_MoveRotateScaleAndFadeTheCubeOverFrames()
    {
      string output = SideBySide.Value;
      string[] ends =
      {
        "Command ended: move", "cube: position (2.0, 1.0, 0.0) rotation (0.0, 0.0, 0.0) scale (1.0, 1.0, 1.0) alpha 1",
        "Command ended: rotate", "cube: position (2.0, 1.0, 0.0) rotation (0.0, 90.0, 0.0) scale (1.0, 1.0, 1.0) alpha 1",
        "Command ended: scale", "cube: position (2.0, 1.0, 0.0) rotation (0.0, 90.0, 0.0) scale (2.0, 2.0, 2.0) alpha 1",
        "Command ended: fade", "cube: position (2.0, 1.0, 0.0) rotation (0.0, 90.0, 0.0) scale (2.0, 2.0, 2.0) alpha 0.25",
      };
      // Each line must be present and come after the previous one, so every command's end is
      // followed by the cube state it left. For example, rotate adds y 90 and fade drops alpha
      // from 1 to 0.25.
      for (int i = 0; i < ends.Length; i++)
        Assert.True(PlayerProcess.LineOf(output, ends[i]) >= 0 && (i == 0 || PlayerProcess.LineOf(output, ends[i - 1]) < PlayerProcess.LineOf(output, ends[i])), ends[i] + "\n" + output);
    }

    [Fact]
    public void Compositor_SideBySideAndMultiScreenCreateTheirLayers()
    {
      string stereo = SideBySide.Value;
      Assert.Contains("Normal StereoSettings", stereo);
      Assert.Contains("camera Main Camera: position (0.0, 0.0, 0.0) fov 60 depth 0 rect (x:0.00, y:0.00, width:1.00, height:1.00) target screen background RGBA(0.192, 0.302, 0.475, 0.000) +LineByLineScript", stereo);
      // The left and right eyes sit 0.5 either side of the eye camera's x of 0.0 and share its y
      // and z. Each has fov 30, a half-width viewport and a 1920x1080 target.
      Assert.Contains("camera Camera Left in Layer 1: position (-0.5, 3.3, -25.0) fov 30 depth 1 rect (x:0.00, y:0.00, width:0.50, height:1.00) target 1920x1080", stereo);
      Assert.Contains("camera Camera Right in Layer 1: position (0.5, 3.3, -25.0) fov 30 depth 1 rect (x:0.00, y:0.00, width:0.50, height:1.00)", stereo);

      // The MultiScreen folder gives a single layer camera and a border, and no stereo pair.
      string wall = PlayerProcess.Play("--seconds 2 --streaming-assets " + Example + "/MultiScreen");
      Assert.Contains("+MultiScreenBorder", wall);
      Assert.Contains("camera Camera in Layer 1: position (0.0, 3.3, -25.0) fov 30 depth 1 rect (x:0.00, y:0.00, width:0.50, height:1.00) target 1920x1080", wall);
      Assert.Equal(-1, PlayerProcess.LineOf(wall, "Camera Left"));
    }

    [Fact]
    public void Compositor_TridelityGivesFiveViewsAtTwiceTheStrengthOutside()
    {
      // Switches the output mode in config.xml from SideBySide to Tridelity.
      string output = PlayerProcess.Play("--seconds 2 --streaming-assets " + Example, assets =>
        PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets", "Examples", "ThreeD", "config.xml"), s => s.Replace(">SideBySide<", ">Tridelity<")));
      Assert.Contains("+Tridelity", output);
      // The outer views sit at ±1.0, twice the ±0.5 offset of the side-by-side eyes.
      Assert.Contains("camera Camera Left Outer in Layer 1: position (-1.0, 3.3, -25.0)", output);
      Assert.Contains("camera Camera Middle in Layer 1: position (0.0, 3.3, -25.0)", output);
      Assert.Contains("camera Camera Right Outer in Layer 1: position (1.0, 3.3, -25.0) fov 30 depth 1 rect (x:0.00, y:0.00, width:0.50, height:1.00)", output);
    }

    [Fact]
    public void Scale_PerAxisFactorsMultiplyTheModulesStartScale()
    {
      // The cube now starts at scale (2, 2, 2), and the scale command's end gives only x = 3. Axes
      // left out keep factor 1, so the expected result is (2·3, 2, 2) = (6.0, 2.0, 2.0).
      string output = PlayerProcess.Play("--seconds 4 --streaming-assets " + Example, assets =>
        PlayerProcess.Edit(Path.Combine(assets, "StreamingAssets", "Examples", "ThreeD", "Main", "Main.xml"), s => s
          .Replace("<position><x>0</x><y>0</y><z>0</z></position>", "<scale><x>2</x><y>2</y><z>2</z></scale>")
          .Replace("<end>2</end>", "<end><x>3</x></end>")));
      int scaled = PlayerProcess.LineOf(output, "Command ended: scale");
      Assert.True(scaled >= 0, output);
      // The cube's state is logged on the line right after the command's end.
      Assert.Contains("scale (6.0, 2.0, 2.0)", output.Split('\n')[scaled + 1]);
    }

    [Fact]
    public void SceneManager_ClampsQualityValuesAndReadsFogOnlyWithFogOn()
    {
      XMLNode node = XMLParser.Parse("<Module type=\"scenemanager\" name=\"settings\"><antiAliasing>5</antiAliasing>"
        + "<shadowCascades>3</shadowCascades><vSyncCount>5</vSyncCount><fogDensity>0.3</fogDensity></Module>").GetNode("Module>0");
      // RenderSettings is static and shared, so the value before Init is the baseline.
      float fogDensity = RenderSettings.fogDensity;
      new GameObject("settings").AddComponent<ModuleSceneManager>().Init(node);
      Assert.Equal(4, QualitySettings.antiAliasing);
      Assert.Equal(4, QualitySettings.shadowCascades);
      Assert.Equal(2, QualitySettings.vSyncCount);
      // The XML gives fogDensity but does not turn fog on, so the density must stay unchanged.
      Assert.Equal(fogDensity, RenderSettings.fogDensity);
    }
  }
}
