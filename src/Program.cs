/*
 * Runs the prover on each problem path in the arguments and prints an SZS status line, plus the
 * refutation when one is found. Before each file the deadline and Clause's static state are reset.
 * The parser then fills the passive clauses and Prove saturates them, and a ResultException
 * replaces the computed status.
 */
using System;
using System.IO;
using SGL = System.Collections.Generic;

namespace Ayane
{
  static class Program
  {
    /// <summary>
    /// Bytes of managed memory past which a run ends in MemoryOut.
    /// </summary>
    public static long memlimit = long.MaxValue;

    /// <summary>
    /// The time past which the problem being proved ends in Timeout.
    /// </summary>
    public static DateTime deadline = DateTime.MaxValue;

    public static int Main(string[] args)
    {
      double seconds = -1;
      var files = new SGL.List<string>();

      for (int i = 0; i < args.Length; ++i)
      {
        switch (args[i])
        {
          case "-t":
            seconds = double.Parse(args[++i]);
            break;

          case "-m":
            // Megabytes to bytes: 1 becomes 1,048,576, and 0 makes Prove stop at its first check
            // with MemoryOut.
            memlimit = long.Parse(args[++i]) << 20;
            break;

          default:
            files.Add(args[i]);
            break;
        }
      }

      if (files.Count == 0)
      {
        Console.WriteLine("Usage: Prover [-t seconds] [-m megabytes] FILE...");
        return 1;
      }

      foreach (var path in files)
      {
        // Each file gets the full time budget; a negative seconds, the default, means no limit.
        deadline = seconds < 0 ? DateTime.MaxValue : DateTime.Now.AddSeconds(seconds);
        Clause.expected = Result.None;
        Clause.conjecture = false;
        Clause.passive.Clear();

        Clause proof = null;
        Result r;

        try
        {
          new TptpParser(path);
          proof = Clause.Prove();

          // An empty clause refutes the clauses, which gives Theorem when a conjecture was negated
          // into them and Unsatisfiable otherwise; saturation without one gives CounterSatisfiable
          // or Satisfiable.
          if (proof != null)
            r = Clause.conjecture ? Result.Theorem : Result.Unsatisfiable;
          else
            r = Clause.conjecture ? Result.CounterSatisfiable : Result.Satisfiable;
        }
        catch (ResultException e)
        {
          r = e.result;
        }

        var name = Path.GetFileNameWithoutExtension(path);

        Console.WriteLine("% SZS status {0} for {1}", r, name);

        if (proof != null)
        {
          Console.WriteLine("% SZS output start CNFRefutation for {0}", name);
          TptpOutput.Proof(proof);
          Console.WriteLine("% SZS output end CNFRefutation for {0}", name);
        }

        // A result that the problem's Status comment contradicts.
        if (Clause.expected != Result.None && r != Clause.expected &&
            r is Result.Theorem or Result.Unsatisfiable or Result.Satisfiable or
                Result.CounterSatisfiable)
        {
          // Only definite results are compared, so a Timeout never fails the run; returning here
          // skips the remaining files.
          Console.WriteLine("{0}: expected {1}", path, Clause.expected);
          return 1;
        }
      }

      return 0;
    }
  }
}
