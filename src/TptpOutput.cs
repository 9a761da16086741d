/*
 * Prints terms, clauses and refutation proofs to the console in TPTP syntax. Proof walks a
 * clause's derivation depth-first, numbering each clause when it is first reached and printing
 * premises before the clause that cites them. Compound terms are object arrays whose element 0 is
 * the head. Variables get letters from a per-clause or per-call map in order of first appearance.
 * Unnamed functions get sK names from a counter that each Proof call resets.
 */
using System;
using SGL = System.Collections.Generic;

namespace Ayane
{
  static class TptpOutput
  {
    public static void Proof(Clause c)
    {
      // Restarts generated names at sK0 for each proof; functions named earlier keep the names
      // already stored on them.
      ski = 0;
      Proof(c, new SGL.Dictionary<Clause, int>());
    }

    public static void WriteLine(SGL.Dictionary<object, object> d)
    {
      Console.WriteLine(d);

      var vars = new SGL.Dictionary<Var, int>();

      foreach (var x in d.Keys)
      {
        Write(x, vars);
        Console.Write(": ");
        Write(d[x], vars);
        Console.WriteLine();
      }
    }

    public static void WriteLine(Frame f)
    {
      Console.WriteLine(f);

      var vars = new SGL.Dictionary<Var, int>();

      while (f != Frame.empty)
      {
        Write(f.key, vars);
        Console.Write(": ");
        Write(f.value, vars);
        Console.WriteLine();
        f = f.next;
      }
    }

    public static void WriteLine(int n, SGL.IList<Equation> es)
    {
      Write(n, es);
      Console.WriteLine();
    }

    public static void WriteLine(object x)
    {
      Write(x, new SGL.Dictionary<Var, int>());
      Console.WriteLine();
    }

    private static int ski;

    static void Proof(Clause c, SGL.Dictionary<Clause, int> cs)
    {
      // A clause reached through several shared premises is printed only once, and a cycle in from
      // cannot recurse forever.
      if (cs.ContainsKey(c)) return;

      // The number is taken before recursing, so the final clause is 0 and its premises get larger
      // numbers, yet they print first because printing happens after the recursion.
      cs.Add(c, cs.Count);

      if (c.from != null)
        foreach (var d in c.from)
          Proof(d, cs);

      WriteLine(c, cs);
    }

    /// <summary>
    /// Escapes each quote and backslash with a backslash, so it's prints as 'it\'s'.
    /// </summary>
    static void Quote(string s)
    {
      Console.Write('\'');

      foreach (var c in s)
      {
        switch (c)
        {
          case '\'':
          case '\\':
            Console.Write('\\');
            break;
        }

        Console.Write(c);
      }

      Console.Write('\'');
    }

    /// <summary>
    /// Quotes names that are empty, that start with a digit or an uppercase letter (which the
    /// parser would read as a variable), or that hold anything but letters, digits and underscore.
    /// For example a_1 stays bare, while Ab and a-b are quoted.
    /// </summary>
    static bool Quoted(string s)
    {
      if (s.Length == 0)
        return true;

      if (char.IsDigit(s[0]))
        return true;

      if (char.IsUpper(s[0]))
        return true;

      foreach (var c in s)
      {
        if (!char.IsLetterOrDigit(c) && c != '_')
          return true;
      }

      return false;
    }

    static void Write(bool no, Equation e, SGL.Dictionary<Var, int> vars)
    {
      // An equation whose right side is true is a predicate atom, so it prints as the left side
      // alone, with ~ when negated.
      if (e.y.Equals(true))
      {
        if (no)
          Console.Write('~');

        Write(e.x, vars);
        return;
      }

      Write(e.x, vars);
      Console.Write(no ? " != " : " = ");
      Write(e.y, vars);
    }

    static void Write(Function fn)
    {
      // The generated name is stored on the function, so later prints of the same function reuse
      // it.
      if (fn.name == null)
        fn.name = "sK" + ski++;

      if (Quoted(fn.name))
      {
        Quote(fn.name);
        return;
      }

      Console.Write(fn.name);
    }

    /// <summary>
    /// The first n literals print negated, so n=1 with [p=true, q=true] gives ~p | q; an empty
    /// clause prints as $false.
    /// </summary>
    static void Write(int n, SGL.IList<Equation> es)
    {
      if (es.Count == 0)
        Console.Write("$false");

      // A fresh map per clause makes variable letters restart at A in each clause.
      var vars = new SGL.Dictionary<Var, int>();

      for (int i = 0; i < es.Count; ++i)
      {
        if (i != 0)
          Console.Write(" | ");

        Write(i < n, es[i], vars);
      }
    }

    static void Write(object x, SGL.Dictionary<Var, int> vars)
    {
      // This test comes before the type tests because the constant true is a boxed bool, not a
      // Function or array.
      if (x.Equals(true))
      {
        Console.Write("$true");
        return;
      }

      if (x is Function fn)
      {
        Write(fn);
        return;
      }

      if (x is Var v)
      {
        Write(v, vars);
        return;
      }

      var xs = x as object[];

      if (xs == null)
      {
        // Non-array leaves, such as numbers, print through their ToString.
        Console.Write(x);
        return;
      }

      // [f, a, X] prints as f(a, A): element 0 is the head and the rest are arguments separated by
      // commas.
      Write(xs[0], vars);
      Console.Write('(');

      for (int i = 1; i < xs.Length; ++i)
      {
        if (1 < i)
          Console.Write(", ");

        Write(xs[i], vars);
      }

      Console.Write(')');
    }

    static void Write(Var v, SGL.Dictionary<Var, int> vars)
    {
      if (!vars.TryGetValue(v, out var c))
      {
        c = vars.Count;
        vars.Add(v, c);
      }

      // The first 26 distinct variables get A through Z. After that it prints Z plus the offset
      // past 25, so index 26 gives Z1 and 27 gives Z2.
      if (c <= 'Z' - 'A')
      {
        Console.Write((char)('A' + c));
        return;
      }

      Console.Write('Z');
      Console.Write(c - ('Z' - 'A'));
    }

    static void WriteLine(Clause c, SGL.Dictionary<Clause, int> cs)
    {
      Console.Write("cnf(");
      Console.Write(cs[c]);
      Console.Write(", plain, ");

      Write(c.n, c.es);

      // A derived clause cites its premises' numbers in an inference record, and an input clause
      // prints as a bare plain line.
      if (c.from != null)
      {
        Console.Write(", inference(sc, [status(thm)], [");

        for (int i = 0; i < c.from.Length; ++i)
        {
          if (i != 0)
            Console.Write(", ");

          Console.Write(cs[c.from[i]]);
        }

        Console.Write("])");
      }

      Console.WriteLine(").");
    }
  }
}
