using System;
using System.IO;
using SGL = System.Collections.Generic;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ayane
{
  /// <summary>
  /// Runs problems the way the program does, with standard output captured; the tests share the
  /// prover's static state, so they run one at a time.
  /// </summary>
  static class Problems
  {
    public const string cnf =
        "cnf(a, axiom, p(X) | ~q(X)). cnf(b, axiom, q(c)). cnf(c, negated_conjecture, ~p(c)).";

    /// <summary>
    /// Writes text to the file name in a new folder, and returns its path.
    /// </summary>
    public static string File(string text, string name = "p.p")
    {
      var dir = Directory.CreateTempSubdirectory().FullName;
      var path = Path.Combine(dir, name);
      System.IO.File.WriteAllText(path, text);
      return path;
    }

    /// <summary>
    /// The status line that the program prints for a problem under a one second limit.
    /// </summary>
    public static string Status(string problem)
    {
      return Run("-t", "1", File(problem)).Item2.Split('\n')[0];
    }

    public static (int, string) Run(params string[] args)
    {
      int r = 0;
      var s = Out(() => r = Program.Main(args));
      return (r, s);
    }

    public static string Out(Action a)
    {
      var old = Console.Out;
      var w = new StringWriter();
      Console.SetOut(w);

      try
      {
        a();
      }
      finally
      {
        Console.SetOut(old);
      }

      return w.ToString();
    }

    /// <summary>
    /// The clauses of a problem, leaving none passive.
    /// </summary>
    public static SGL.List<Clause> Parse(string text)
    {
      Clause.conjecture = false;
      Clause.passive.Clear();
      new TptpParser(File(text));

      var cs = new SGL.List<Clause>(Clause.passive);
      Clause.passive.Clear();
      return cs;
    }

    public static string Print(SGL.IEnumerable<Clause> cs)
    {
      return Out(() =>
      {
        foreach (var c in cs)
          TptpOutput.WriteLine(c.n, c.es);
      });
    }
  }
}
