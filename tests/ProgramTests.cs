/*
 * Runs Main in-process on temporary problem files and checks its output and exit code. The tests
 * cover the proof's structure, reading from standard input, include lookup, resource and
 * unsupported-input results, syntax errors, and a contradicted expected status.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ayane
{
  public sealed class ProgramTests
  {
    [Fact]
    public void CnfProblemIsUnsatisfiableWithItsProof()
    {
      var (r, s) = Problems.Run(Problems.File(Problems.cnf));

      Assert.Equal(0, r);
      Assert.StartsWith("% SZS status Unsatisfiable for p\n% SZS output start CNFRefutation for p\n", s);
      Assert.EndsWith("$false, inference(sc, [status(thm)], [1])).\n% SZS output end CNFRefutation for p\n", s);

      // Each line cites only lines printed before it.
      var seen = new System.Collections.Generic.HashSet<string>();

      // Group 1 is the line's number and group 2 its bracketed list of cited lines, which is empty
      // when the line cites none; each number is recorded only after its citations are checked.
      foreach (Match m in Regex.Matches(s, @"cnf\((\d+), plain, [^\n]*?(?:\[([\d, ]+)\]\))?\)\.\n"))
      {
        foreach (var n in m.Groups[2].Value.Split(", ", StringSplitOptions.RemoveEmptyEntries))
          Assert.Contains(n, seen);

        seen.Add(m.Groups[1].Value);
      }

      Assert.Equal(7, seen.Count);
    }

    [Fact]
    public void StdinIsRead()
    {
      var old = Console.In;
      // The argument stdin makes the program read the problem from Console.In.
      Console.SetIn(new StringReader(Problems.cnf));

      try
      {
        Assert.StartsWith("% SZS status Unsatisfiable for stdin\n", Problems.Run("stdin").Item2);
      }
      finally
      {
        Console.SetIn(old);
      }
    }

    [Fact]
    public void IncludeResolvesAgainstTptpElseTheFolder()
    {
      var ax = Problems.File(Problems.cnf, "ax.p");
      var main = Path.Combine(Path.GetDirectoryName(ax), "main.p");
      File.WriteAllText(main, "include('ax.p').");

      Assert.StartsWith("% SZS status Unsatisfiable for main\n", Problems.Run(main).Item2);

      // other.p lies in a different folder, so its include can only be found through TPTP; the
      // variable is process-wide, so it is cleared afterwards.
      Environment.SetEnvironmentVariable("TPTP", Path.GetDirectoryName(ax));

      try
      {
        var elsewhere = Problems.File("include('ax.p').", "other.p");
        Assert.StartsWith("% SZS status Unsatisfiable for other\n", Problems.Run(elsewhere).Item2);
      }
      finally
      {
        Environment.SetEnvironmentVariable("TPTP", null);
      }
    }

    [Fact]
    public void MemoryOutAndInappropriate()
    {
      try
      {
        Assert.Equal("% SZS status MemoryOut for p\n", Problems.Run("-m", "0", Problems.File(Problems.cnf)).Item2);
      }
      finally
      {
        // memlimit is static and Main does not reset it, so leaving it at zero would make every
        // later run end in MemoryOut.
        Program.memlimit = long.MaxValue;
      }

      var tff = Problems.File("tff(a, axiom, ![X: $i]: p(X)).");
      // Inappropriate is not a definite result, so the exit code stays 0.
      Assert.Equal((0, "% SZS status Inappropriate for p\n"), Problems.Run(tff));
    }

    [Fact]
    public void SyntaxErrorEndsTheProcess()
    {
      var path = Problems.File("(p).");
      // The syntax error ends the whole process with code 1, so the program runs as a separate
      // dotnet process instead of through Main.
      var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
      info.ArgumentList.Add(typeof(Program).Assembly.Location);
      info.ArgumentList.Add(path);

      using var p = Process.Start(info);
      var s = p.StandardOutput.ReadToEnd();
      p.WaitForExit();

      Assert.Equal(path + ": formula expected\n", s);
      Assert.Equal(1, p.ExitCode);
    }

    [Fact]
    public void ExpectedStatusAndUsage()
    {
      var path = Problems.File("% Status : Satisfiable\n" + Problems.cnf);
      var (r, s) = Problems.Run(path);

      // The proof gives Unsatisfiable, which contradicts the Status comment, so Main prints the
      // expected line after the proof and returns 1.
      Assert.Equal(1, r);
      Assert.StartsWith("% SZS status Unsatisfiable for p\n", s);
      Assert.EndsWith("\n" + path + ": expected Satisfiable\n", s);

      (r, s) = Problems.Run();
      Assert.Equal(1, r);
      Assert.StartsWith("Usage:", s);
    }
  }
}
