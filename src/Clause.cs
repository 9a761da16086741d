using System;
using SGL = System.Collections.Generic;

namespace Ayane
{
  /// <summary>
  /// A clause whose first n literals are negative, and the superposition prover that saturates the
  /// clauses of a problem.
  /// </summary>
  sealed class Clause
  {
    public static Result expected = Result.None;
    public static bool conjecture;

    /// <summary>
    /// The clauses not yet processed: the problem's, then those inferred from them.
    /// </summary>
    public static SGL.List<Clause> passive = new SGL.List<Clause>();

    public readonly int n;
    public readonly Equation[] es;
    public readonly Clause[] from;
    readonly int size;

    Clause(int n, Equation[] es, Clause[] from)
    {
      this.n = n;
      this.es = es;
      this.from = from;

      foreach (var e in es)
        size += Logic.Size(e.x) + Logic.Size(e.y);
    }

    /// <summary>
    /// Adds the clause of the negative literals xs and the positive ys, inferred from the clauses
    /// from, or an input clause when from is null.
    /// </summary>
    public static void Add(SGL.List<Equation> xs, SGL.List<Equation> ys, Clause[] from = null)
    {
      xs.AddRange(ys);
      passive.Add(new Clause(xs.Count - ys.Count, xs.ToArray(), from));
    }

    /// <summary>
    /// Runs the given-clause loop on the passive clauses. Returns the empty clause, or null when
    /// the clauses are saturated.
    /// </summary>
    public static Clause Prove()
    {
      var done = new SGL.List<Clause>();

      while (passive.Count != 0)
      {
        if (Program.deadline < DateTime.Now)
          throw new ResultException(Result.Timeout);

        if (Program.memlimit < GC.GetTotalMemory(false))
          throw new ResultException(Result.MemoryOut);

        // The smallest clause, the oldest among equals.
        var c = passive[0];

        foreach (var d in passive)
          if (d.size < c.size)
            c = d;

        passive.Remove(c);

        if (c.es.Length == 0)
          return c;

        if (Tautology(c) || done.Exists(d => Subsumes(d, c) != null))
          continue;

        done.Add(c);
        Resolve(c);
        Factor(c);

        foreach (var d in done)
        {
          Superpose(c, d);
          Superpose(d, c);
        }
      }

      return null;
    }

    /// <summary>
    /// Equality factoring: from s = t | s' = t' | C, gives (t != t' | s' = t' | C) under
    /// mgu(s, s'), s not smaller than t. Predicate atoms only meet predicate atoms.
    /// </summary>
    public static void Factor(Clause c)
    {
      for (int i = c.n; i < c.es.Length; ++i)
        for (int j = c.n; j < c.es.Length; ++j)
          if (i != j && c.es[i].y.Equals(true) == c.es[j].y.Equals(true))
            foreach (var (s, t) in Sides(c.es[i]))
              foreach (var (s1, t1) in Sides(c.es[j]))
              {
                var f = Frame.Unify(s, s1, Frame.empty);

                if (f == null || Logic.Greater(f.Replace(t), f.Replace(s)))
                  continue;

                var xs = new SGL.List<Equation> { new Equation(f.Replace(t), f.Replace(t1)) };
                var ys = new SGL.List<Equation>();

                Rest(c, i, f, xs, ys);
                Add(xs, ys, new[] { c });
              }
    }

    /// <summary>
    /// Equality resolution: from s != t | C, gives C under mgu(s, t).
    /// </summary>
    public static void Resolve(Clause c)
    {
      for (int i = 0; i < c.n; ++i)
      {
        var f = Frame.Unify(c.es[i].x, c.es[i].y, Frame.empty);

        if (f == null)
          continue;

        var xs = new SGL.List<Equation>();
        var ys = new SGL.List<Equation>();

        Rest(c, i, f, xs, ys);
        Add(xs, ys, new[] { c });
      }
    }

    /// <summary>
    /// The matching substitution that takes each literal of d to a different literal of c of the
    /// same sign, or null when d does not subsume c.
    /// </summary>
    public static SGL.Dictionary<object, object> Subsumes(Clause d, Clause c)
    {
      return Subsumes(d, c, 0, new bool[c.es.Length], new SGL.Dictionary<object, object>());
    }

    /// <summary>
    /// Superposition: from l = r | C into a non-variable subterm u of s in the literal s = t (or
    /// s != t) of s = t | D, gives C | D | s[u := r] = t (or !=) under mgu(l, u), l not smaller than
    /// r and s not smaller than t. c0 is renamed apart first, and a variable l never rewrites a
    /// predicate atom.
    /// </summary>
    public static void Superpose(Clause c0, Clause d)
    {
      var m = new SGL.Dictionary<Var, Var>();
      var c = new Clause(
          c0.n,
          Array.ConvertAll(c0.es, e => new Equation(Logic.Rename(e.x, m), Logic.Rename(e.y, m))),
          null);

      for (int i = c.n; i < c.es.Length; ++i)
        foreach (var (l, r) in Sides(c.es[i]))
          for (int j = 0; j < d.es.Length; ++j)
            foreach (var (s, t) in Sides(d.es[j]))
              Logic.Rewrite(s, l, r, !(l is Var && d.es[j].y.Equals(true)), (u, f) =>
              {
                if (Logic.Greater(f.Replace(r), f.Replace(l)))
                  return;

                if (Logic.Greater(f.Replace(t), f.Replace(s)))
                  return;

                var xs = new SGL.List<Equation>();
                var ys = new SGL.List<Equation>();

                Rest(c, i, f, xs, ys);
                Rest(d, j, f, xs, ys);
                (j < d.n ? xs : ys).Add(new Equation(f.Replace(u), f.Replace(t)));
                Add(xs, ys, new[] { c0, d });
              });
    }

    /// <summary>
    /// A positive literal x = x, or one equation both negative and positive.
    /// </summary>
    public static bool Tautology(Clause c)
    {
      for (int i = 0; i < c.es.Length; ++i)
      {
        if (c.n <= i && Logic.Equal(c.es[i].x, c.es[i].y))
          return true;

        for (int j = c.n; i < c.n && j < c.es.Length; ++j)
          foreach (var (x, y) in Sides(c.es[j]))
            if (Logic.Equal(c.es[i].x, x) && Logic.Equal(c.es[i].y, y))
              return true;
      }

      return false;
    }

    /// <summary>
    /// Adds the literals of c other than the one at i, under f, to xs (negative) and ys.
    /// </summary>
    static void Rest(Clause c, int i, Frame f, SGL.List<Equation> xs, SGL.List<Equation> ys)
    {
      for (int j = 0; j < c.es.Length; ++j)
        if (j != i)
          (j < c.n ? xs : ys).Add(new Equation(f.Replace(c.es[j].x), f.Replace(c.es[j].y)));
    }

    /// <summary>
    /// An equation in either orientation.
    /// </summary>
    static (object, object)[] Sides(Equation e)
    {
      return new[] { (e.x, e.y), (e.y, e.x) };
    }

    static SGL.Dictionary<object, object> Subsumes(
        Clause d, Clause c, int i, bool[] used, SGL.Dictionary<object, object> m)
    {
      if (i == d.es.Length)
        return m;

      for (int j = 0; j < c.es.Length; ++j)
        if (!used[j] && i < d.n == j < c.n)
          foreach (var (x, y) in Sides(c.es[j]))
          {
            var m1 = new SGL.Dictionary<object, object>(m);

            if (!Logic.Match(d.es[i].x, x, m1) || !Logic.Match(d.es[i].y, y, m1))
              continue;

            used[j] = true;

            var r = Subsumes(d, c, i + 1, used, m1);

            if (r != null)
              return r;

            used[j] = false;
          }

      return null;
    }
  }
}
