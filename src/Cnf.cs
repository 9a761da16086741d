using System.Linq;
using SGL = System.Collections.Generic;

namespace Ayane
{
  /// <summary>
  /// Turns formulas into clauses.
  /// </summary>
  static class Cnf
  {
    /// <summary>
    /// Puts a cnf literal into xs when negative, else into ys; a disjunction adds both sides.
    /// </summary>
    public static void Add(object x, SGL.List<Equation> xs, SGL.List<Equation> ys)
    {
      var a = x as object[];

      switch (a?[0])
      {
        case Op.not:
          Add(a[1], ys, xs);
          break;

        case Op.or:
          Add(a[1], xs, ys);
          Add(a[2], xs, ys);
          break;

        case Op.eq:
          ys.Add(new Equation(a[1], a[2]));
          break;

        default:
          ys.Add(new Equation(x, true));
          break;
      }
    }

    /// <summary>
    /// Adds the clauses of a formula, negated when it is a conjecture. A variable that no
    /// quantifier binds counts as universal.
    /// </summary>
    public static void Convert(bool conjecture, object x)
    {
      var free = new SGL.List<object>();

      Free(x, new SGL.List<object>(), free);

      foreach (var v in free)
        x = Logic.Apply(Op.all, v, x);

      if (conjecture)
        x = Logic.Not(x);

      foreach (var c in Clauses(Nnf(x, true, Frame.empty, new SGL.List<object>())))
      {
        var xs = new SGL.List<Equation>();
        var ys = new SGL.List<Equation>();

        Add(c, xs, ys);
        Clause.Add(xs, ys);
      }
    }

    /// <summary>
    /// Distributes | over &amp;: each clause is a disjunction of literals.
    /// </summary>
    static SGL.IEnumerable<object> Clauses(object x)
    {
      var a = x as object[];

      switch (a?[0])
      {
        case Op.and:
          return Clauses(a[1]).Concat(Clauses(a[2]));

        case Op.or:
          var cs = Clauses(a[2]).ToList();
          return from b in Clauses(a[1]) from c in cs select Logic.Or(b, c);
      }

      return new[] { x };
    }

    static void Free(object x, SGL.List<object> bound, SGL.List<object> free)
    {
      var a = x as object[];

      if (x is Var && !bound.Contains(x) && !free.Contains(x))
        free.Add(x);

      if (a == null)
        return;

      if (a[0] is Op.all or Op.exists)
      {
        bound.Add(a[1]);
        Free(a[2], bound, free);
        bound.RemoveAt(bound.Count - 1);
        return;
      }

      foreach (var y in a)
        Free(y, bound, free);
    }

    /// <summary>
    /// The negation normal form of x, or of its negation when pos is false, with a fresh Var for
    /// each universal quantifier and a skolem term of the universal variables us for each
    /// existential one; env takes the variables of the quantifiers around x to those.
    /// </summary>
    static object Nnf(object x, bool pos, Frame env, SGL.List<object> us)
    {
      var a = x as object[];

      switch (a?[0])
      {
        case Op.not:
          return Nnf(a[1], !pos, env, us);

        case Op.and:
        case Op.or:
          return Logic.Apply(
              (Op)a[0] == Op.and == pos ? Op.and : Op.or,
              Nnf(a[1], pos, env, us),
              Nnf(a[2], pos, env, us));

        case Op.eqv:
          return Nnf(
              Logic.And(Logic.Or(Logic.Not(a[1]), a[2]), Logic.Or(a[1], Logic.Not(a[2]))),
              pos,
              env,
              us);

        case Op.all:
        case Op.exists:
          if ((Op)a[0] == Op.all == pos)
          {
            var v = new Var();
            return Nnf(a[2], pos, new Frame((Var)a[1], v, env), new SGL.List<object>(us) { v });
          }

          var f = new Function(null);
          object sk = us.Count == 0 ? f : us.Prepend(f).ToArray();
          return Nnf(a[2], pos, new Frame((Var)a[1], sk, env), us);
      }

      x = env.Replace(x);
      return pos ? x : Logic.Not(x);
    }
  }
}
