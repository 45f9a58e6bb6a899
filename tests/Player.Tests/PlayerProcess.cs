using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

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

    /// <summary>Prepares a folder (edit changes files in its Assets first) and plays "Start player" with the arguments there.</summary>
    public static string Play(string arguments, Action<string> edit = null)
    {
      return Run(PrepareWorkingDirectory(edit), "player " + arguments);
    }

    /// <summary>
    /// Runs Start.exe with the arguments in the folder, with input (a line) on its standard input and one
    /// environment variable if given; inspect sees the folder after the program ended, before it is deleted.
    /// </summary>
    public static string Run(string workingDirectory, string arguments, string input = null,
      (string name, string value)? environment = null, Action<string> inspect = null)
    {
      ProcessStartInfo info = Mono("Start.exe", arguments, workingDirectory, environment);
      info.RedirectStandardInput = input != null;
      using (Process process = Process.Start(info))
      {
        var error = process.StandardError.ReadToEndAsync();
        if (input != null)
        {
          process.StandardInput.WriteLine(input);
          process.StandardInput.Close();
        }
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        inspect?.Invoke(workingDirectory);
        Directory.Delete(workingDirectory, true);
        return output + error.Result;
      }
    }

    /// <summary>
    /// Starts a program of the test's output folder in the background; its output and errors go to output, read
    /// as lines arrive (another test's child may inherit the pipes, so they need not close when it ends). With
    /// ready, waits up to 10 s for a line containing it (a server's "listening").
    /// </summary>
    public static Process Background(string exe, string arguments, string workingDirectory, StringBuilder output,
      string ready = null, (string name, string value)? environment = null)
    {
      Process process = Process.Start(Mono(exe, arguments, workingDirectory, environment));
      process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();
      for (int i = 0; ready != null && i < 100 && !Text(output).Contains(ready); i++)
        Thread.Sleep(100);
      return process;
    }

    /// <summary>What a Background process has printed so far.</summary>
    public static string Text(StringBuilder output)
    {
      lock (output) return output.ToString();
    }

    private static ProcessStartInfo Mono(string exe, string arguments, string workingDirectory, (string name, string value)? environment)
    {
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
      {
        WorkingDirectory = workingDirectory,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
      };
      if (environment != null)
        info.EnvironmentVariables[environment.Value.name] = environment.Value.value;
      return info;
    }

    /// <summary>A folder "home" in work, to be the programs' HOME, whose Mono certificate store trusts the stand-ins' test certificate.</summary>
    public static string HomeTrustingTestCertificate(string work)
    {
      string home = Path.Combine(work, "home");
      Directory.CreateDirectory(home);
      Process.Start(new ProcessStartInfo("cert-sync", "--user \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-cert.pem") + "\"")
      {
        WorkingDirectory = home,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        EnvironmentVariables = { ["HOME"] = home },
      }).WaitForExit();
      return home;
    }

    /// <summary>A loopback port free at the moment.</summary>
    public static int FreePort()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      return port;
    }

    /// <summary>Rewrites a file with change applied to its text.</summary>
    public static void Edit(string path, Func<string, string> change)
    {
      File.WriteAllText(path, change(File.ReadAllText(path)));
    }

    /// <summary>Replaces from by to in a file, asserting first that the file holds from.</summary>
    public static void Edit(string path, string from, string to)
    {
      Edit(path, text =>
      {
        Assert.Contains(from, text);
        return text.Replace(from, to);
      });
    }

    /// <summary>Index of the first line containing text, -1 when none does.</summary>
    public static int LineOf(string output, string text)
    {
      string[] lines = output.Split('\n');
      return Array.FindIndex(lines, l => l.Contains(text));
    }
  }
}
