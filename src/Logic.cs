using System;
using System.Linq;
using SGL = System.Collections.Generic;

namespace Ayane
{
  /// <summary>
  /// Builds formulas and terms, and the term helpers of the prover. A term is a Var, a Function (a
  /// constant), true, or an array whose first element is the function and the rest its arguments;
  /// a formula is an array whose first element is an Op.
  /// </summary>
  static class Logic
  {
    public static object[] Apply(Op op, params object[] args)
    {
      var xs = new object[args.Length + 1];
      xs[0] = op;
      args.CopyTo(xs, 1);
      return xs;
    }

    public static object And(object x, object y)
    {
      return Apply(Op.and, x, y);
    }

    public static object Eq(object x, object y)
    {
      return Apply(Op.eq, x, y);
    }

    public static object Eqv(object x, object y)
    {
      return Apply(Op.eqv, x, y);
    }

    public static object Not(object x)
    {
      return Apply(Op.not, x);
    }

    public static object Or(object x, object y)
    {
      return Apply(Op.or, x, y);
    }

    public static bool Equal(object a, object b)
    {
      var xs = a as object[];
      var ys = b as object[];

      if (xs == null || ys == null || xs.Length != ys.Length)
        return a.Equals(b);

      for (int i = 0; i < xs.Length; ++i)
        if (!Equal(xs[i], ys[i]))
          return false;

      return true;
    }

    /// <summary>
    /// A lexicographic path ordering, with Functions ranked by id and true the least term.
    /// </summary>
    public static bool Greater(object s, object t)
    {
      if (s is Var || s.Equals(true))
        return false;

      if (t is Var)
        return Occurs(t, s);

      if (t.Equals(true))
        return true;

      var ss = s as object[] ?? new[] { s };
      var ts = t as object[] ?? new[] { t };

      for (int i = 1; i < ss.Length; ++i)
        if (Equal(ss[i], t) || Greater(ss[i], t))
          return true;

      var f = (Function)ss[0];
      var g = (Function)ts[0];

      if (f.id < g.id)
        return false;

      for (int i = 1; i < ts.Length; ++i)
        if (!Greater(s, ts[i]))
          return false;

      if (f != g)
        return true;

      for (int i = 1; i < ss.Length; ++i)
        if (!Equal(ss[i], ts[i]))
          return Greater(ss[i], ts[i]);

      return false;
    }

    /// <summary>
    /// Extends m so that it takes the pattern p to t, binding only the variables of p, and never to
    /// true.
    /// </summary>
    public static bool Match(object p, object t, SGL.Dictionary<object, object> m)
    {
      if (p is Var)
      {
        if (m.TryGetValue(p, out var u))
          return Equal(u, t);

        m.Add(p, t);
        return !t.Equals(true);
      }

      var ps = p as object[];
      var ts = t as object[];

      if (ps == null || ts == null || ps.Length != ts.Length)
        return p.Equals(t);

      for (int i = 0; i < ps.Length; ++i)
        if (!Match(ps[i], ts[i], m))
          return false;

      return true;
    }

    public static bool Occurs(object v, object x)
    {
      return x == v || x is object[] xs && Array.Exists(xs, y => Occurs(v, y));
    }

    /// <summary>
    /// Gives each variable of x the fresh Var that m holds for it, adding one where m has none.
    /// </summary>
    public static object Rename(object x, SGL.Dictionary<Var, Var> m)
    {
      if (x is Var v)
      {
        if (!m.TryGetValue(v, out var w))
          m.Add(v, w = new Var());

        return w;
      }

      return x is object[] xs ? Array.ConvertAll(xs, y => Rename(y, m)) : x;
    }

    /// <summary>
    /// Hands k each non-variable subterm u of s that unifies with l (s itself only when top), as s
    /// with r in u's place, and the unifier.
    /// </summary>
    public static void Rewrite(object s, object l, object r, bool top, Action<object, Frame> k)
    {
      if (s is Var)
        return;

      var f = top ? Frame.Unify(l, s, Frame.empty) : null;

      if (f != null)
        k(r, f);

      if (s is object[] ss)
        for (int i = 1; i < ss.Length; ++i)
        {
          var j = i;

          Rewrite(ss[i], l, r, true, (y, g) =>
          {
            var c = (object[])ss.Clone();
            c[j] = y;
            k(c, g);
          });
        }
    }

    /// <summary>
    /// The number of symbols in x.
    /// </summary>
    public static int Size(object x)
    {
      return x is object[] xs ? xs.Sum(Size) : 1;
    }
  }
}
