using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Player.Tests
{
  /// <summary>
  /// Runs the Start program as a user does, in a folder holding a copy of the shipped Assets, and
  /// returns what it printed.
  /// </summary>
  public static class PlayerProcess
  {
    /// <summary>The checkout this file was compiled from (tests/Player.Tests/ lies two levels down).</summary>
    public static string RepositoryRoot([CallerFilePath] string sourceFile = "")
    {
      return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
    }

    /// <summary>Copies Assets into a new folder; edit lets a test change a file there first.</summary>
    public static string PrepareWorkingDirectory(Action<string> edit = null)
    {
      string work = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
      string source = Path.Combine(RepositoryRoot(), "Assets");
      foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
      {
        string target = Path.Combine(work, "Assets", file.Substring(source.Length + 1));
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(file, target);
      }
      if (edit != null)
        edit(Path.Combine(work, "Assets"));
      return work;
    }

    /// <summary>Runs Start.exe with the arguments in the folder, then deletes the folder.</summary>
    public static string Run(string workingDirectory, string arguments)
    {
      string start = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe");
      ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + start + "\" " + arguments)
      {
        WorkingDirectory = workingDirectory,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
      };
      using (Process process = Process.Start(info))
      {
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Directory.Delete(workingDirectory, true);
        return output + error.Result;
      }
    }

    /// <summary>Index of the first line containing text, -1 when none does.</summary>
    public static int LineOf(string output, string text)
    {
      string[] lines = output.Split('\n');
      return Array.FindIndex(lines, l => l.Contains(text));
    }
  }
}
