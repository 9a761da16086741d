using System;

namespace Ayane
{
  /// <summary>
  /// A substitution as an immutable list of bindings, so that extending it leaves the old one as
  /// it was.
  /// </summary>
  sealed class Frame
  {
    public static readonly Frame empty = new Frame(null, null, null);

    public readonly Var key;
    public readonly object value;
    public readonly Frame next;

    public Frame(Var key, object value, Frame next)
    {
      this.key = key;
      this.value = value;
      this.next = next;
    }

    /// <summary>
    /// Extends f to a most general unifier of a and b, or returns null. A variable is never bound
    /// to true, nor to a term it occurs in.
    /// </summary>
    public static Frame Unify(object a, object b, Frame f)
    {
      a = f.Walk(a);
      b = f.Walk(b);

      if (b is Var && !(a is Var))
        (a, b) = (b, a);

      if (a is Var x)
      {
        if (a == b)
          return f;

        return b.Equals(true) || Logic.Occurs(x, f.Replace(b)) ? null : new Frame(x, b, f);
      }

      var xs = a as object[];
      var ys = b as object[];

      if (xs == null || ys == null || xs.Length != ys.Length)
        return a.Equals(b) ? f : null;

      for (int i = 0; i < xs.Length && f != null; ++i)
        f = Unify(xs[i], ys[i], f);

      return f;
    }

    public object Replace(object x)
    {
      x = Walk(x);
      return x is object[] xs ? Array.ConvertAll(xs, Replace) : x;
    }

    /// <summary>
    /// Follows the bindings of x until it is no bound variable.
    /// </summary>
    object Walk(object x)
    {
      for (var f = this; f != empty && x is Var;)
      {
        if (f.key == x)
        {
          x = f.value;
          f = this;
        }
        else
          f = f.next;
      }

      return x;
    }
  }
}
