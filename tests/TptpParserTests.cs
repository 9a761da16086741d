using Xunit;

namespace Ayane
{
  public sealed class TptpParserTests
  {
    [Fact]
    public void BlockCommentEndsAfterAnyRunOfStars()
    {
      Assert.Single(Problems.Parse("/* a **/ /*/ b */ cnf(a, axiom, p)."));
    }
  }
}
