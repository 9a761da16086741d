/*
 * Tests the prover's parts directly: the status of small runs, the term ordering, unification, and
 * each inference rule, subsumption and the tautology check on parsed clauses. Passive is emptied
 * between steps.
 */
using System;
using Xunit;

namespace Ayane
{
  public sealed class ProverTests
  {
    /// <summary>
    /// In the last problem every step derives a deeper p(f(...(a))), so saturation never ends and
    /// the one-second limit gives Timeout.
    /// </summary>
    [Theory]
    [InlineData("cnf(a, axiom, a = b). cnf(b, axiom, b = c). cnf(c, axiom, p(a)). cnf(d, negated_conjecture, ~p(c)).", "Unsatisfiable")]
    [InlineData("cnf(a, axiom, p(a)). cnf(b, axiom, ~q(a)).", "Satisfiable")]
    [InlineData("cnf(a, axiom, X = b). cnf(b, axiom, p(a)). cnf(c, axiom, ~q(a)).", "Satisfiable")]
    [InlineData("cnf(a, axiom, p(a)). cnf(b, axiom, ~p(X) | p(f(X))).", "Timeout")]
    public void Results(string problem, string result)
    {
      Assert.Equal("% SZS status " + result + " for p", Problems.Status(problem));
    }

    [Fact]
    public void Ordering()
    {
      object a = new Function("a"), b = new Function("b"), f = new Function("f");
      var x = new Var();
      object[] fx = { f, x }, fa = { f, a }, fb = { f, b };

      // Functions created later rank higher, so b is above a and f is above both.
      Assert.True(Logic.Greater(b, a) && !Logic.Greater(a, b));
      // f(f(a)) beats f(b) because its argument f(a) already beats b.
      Assert.True(Logic.Greater(fa, b) && Logic.Greater(fb, fa) && Logic.Greater(new[] { f, fa }, fb));
      Assert.True(Logic.Greater(fx, x) && !Logic.Greater(x, fa) && !Logic.Greater(a, x));
      Assert.True(Logic.Greater(a, true) && !Logic.Greater(true, a));
    }

    [Fact]
    public void UnificationWithOccursCheckAndSorts()
    {
      object a = new Function("a"), f = new Function("f");
      Var x = new Var(), y = new Var();

      // x binds to a, then a meets y, so y also binds to a.
      var u = Frame.Unify(new[] { f, x, a }, new object[] { f, a, y }, Frame.empty);
      Assert.Equal("Ayane.Frame\nA: a\nB: a\n", Problems.Out(() => TptpOutput.WriteLine(u)));

      Assert.Null(Frame.Unify(x, new object[] { f, x }, Frame.empty));
      // x binds to y, then y must unify with f(y), which the occurs check refuses.
      Assert.Null(Frame.Unify(new[] { f, x, x }, new[] { f, y, new object[] { f, y } }, Frame.empty));
      Assert.Null(Frame.Unify(x, true, Frame.empty));
    }

    [Fact]
    public void PredicateAtomsMeetOnlyPredicateAtoms()
    {
      var cs = Problems.Parse("cnf(a, axiom, X = b | p(a)). cnf(b, axiom, p(a)). cnf(c, axiom, X = b).");

      // An equation and a predicate atom are never factored together, and superposing X = b into
      // p(a) is expected to add nothing.
      Clause.Factor(cs[0]);
      Clause.Superpose(cs[2], cs[1]);
      Assert.Empty(Clause.passive);
    }

    [Fact]
    public void Inferences()
    {
      var cs = Problems.Parse("cnf(a, axiom, b = a). cnf(b, axiom, p(b) | p(a)). cnf(c, axiom, f(X) != f(b) | q(X)). cnf(d, axiom, p(X) | p(a)).");

      // The larger side b rewrites to a, and a never to b.
      Clause.Superpose(cs[0], cs[1]);
      Assert.Equal("p(a) | p(a)\n", Problems.Print(Clause.passive));
      Assert.Equal(new[] { cs[0], cs[1] }, Clause.passive[0].from);
      Clause.passive.Clear();

      Clause.Resolve(cs[2]);
      Assert.Equal("q(b)\n", Problems.Print(Clause.passive));
      Clause.passive.Clear();

      Clause.Factor(cs[3]);
      // p(X) and p(a) unify with X bound to a, leaving true != true; each ordered pair of the two
      // literals gives one copy.
      Assert.Equal("~$true | p(a)\n~$true | p(a)\n", Problems.Print(Clause.passive));
      Clause.passive.Clear();
    }

    [Fact]
    public void SubsumptionAndTautologies()
    {
      var cs = Problems.Parse(
          "cnf(a, axiom, p(X, Y) | X = c). cnf(b, axiom, q | p(a, b) | c = a). cnf(c, axiom, p(X, X) | ~p(X, X))." +
          "cnf(d, axiom, ~p(a, b) | c = a). cnf(e, axiom, p(a, b)). cnf(f, axiom, f(X) = f(X)). cnf(g, axiom, p(X, X) | X = c).");

      // X = c matches c = a only in its flipped orientation, binding X to a and Y to b.
      var m = Clause.Subsumes(cs[0], cs[1]);
      Assert.Equal("System.Collections.Generic.Dictionary`2[System.Object,System.Object]\nA: a\nB: b\n",
          Problems.Out(() => TptpOutput.WriteLine(m)));

      // cs[3] has p(a, b) only negated, cs[4] lacks a second literal, and cs[6] would need a and b
      // to be equal.
      Assert.Null(Clause.Subsumes(cs[0], cs[3]));
      Assert.Null(Clause.Subsumes(cs[0], cs[4]));
      Assert.Null(Clause.Subsumes(cs[6], cs[1]));

      Assert.True(Clause.Tautology(cs[2]) && Clause.Tautology(cs[5]));
      Assert.False(Clause.Tautology(cs[1]) || Clause.Tautology(cs[3]));
    }
  }
}
