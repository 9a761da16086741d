/*
 * Checks the translation of first-order formulas into clauses, both by the status of whole runs
 * and by the printed clauses of parsed problems.
 */
using Xunit;

namespace Ayane
{
  public sealed class CnfTests
  {
    /// <summary>
    /// In the fourth problem, p &lt;~&gt; q together with p forces ~q, so the conjecture is a
    /// theorem.
    /// </summary>
    [Theory]
    [InlineData("fof(a, axiom, ![X]: (man(X) => mortal(X))). fof(b, axiom, man(socrates)). fof(c, conjecture, mortal(socrates)).", "Theorem")]
    [InlineData("fof(a, axiom, p(a)). fof(c, conjecture, q(a)).", "CounterSatisfiable")]
    [InlineData("fof(a, axiom, (?[X]: p(X)) & (?[X]: ~p(X))).", "Satisfiable")]
    [InlineData("fof(a, axiom, p <~> q). fof(b, axiom, p). fof(c, conjecture, ~q).", "Theorem")]
    public void Results(string problem, string result)
    {
      Assert.Equal("% SZS status " + result + " for p", Problems.Status(problem));
    }

    [Fact]
    public void ConjectureIsNegatedWithItsFreeVariablesUniversal()
    {
      var s = Problems.Print(Problems.Parse("fof(c, conjecture, p(X) & q)."));

      Assert.True(Clause.conjecture);
      // The free X becomes universal, and negating the conjecture turns it existential, so it
      // becomes a skolem constant in a single clause.
      Assert.Matches(@"^~p\(sK\d+\) \| ~q\n$", s);
    }

    [Fact]
    public void QuantifiersBindFreshVariablesAndSkolemTerms()
    {
      var s = Problems.Print(Problems.Parse(
          "fof(a, axiom, (![X]: p(X)) | (![X]: q(X))). fof(b, axiom, ![X]: ?[Y]: ![Z]: r(X, Y, Z)). fof(c, axiom, ?[Y]: ![X]: r(X, Y, Y))."));

      // In the second formula Y sits under ![X], so it becomes a skolem term of X's variable; in
      // the third, Y comes first and becomes a constant.
      Assert.Matches(@"^p\(A\) \| q\(B\)\nr\(A, sK\d+\(A\), B\)\nr\(A, sK\d+, sK\d+\)\n$", s);
    }

    [Fact]
    public void EqvAndDistribution()
    {
      Assert.Equal("~p | q\n~q | p\n", Problems.Print(Problems.Parse("fof(a, axiom, p <=> q).")));
      Assert.Equal("~p | p\np | q\n~q | ~p\n~q | q\n", Problems.Print(Problems.Parse("fof(a, axiom, ~(p <=> q)).")));
      Assert.Equal("p | r\nq | r\n~s | p\n~s | q\n", Problems.Print(Problems.Parse("fof(a, axiom, ((p & q) | r) & (s => (p & q))).")));
    }
  }
}
