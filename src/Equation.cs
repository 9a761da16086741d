namespace Ayane
{
  /// <summary>
  /// A literal x = y. A predicate atom p is the equation p = true.
  /// </summary>
  sealed class Equation
  {
    public readonly object x, y;

    public Equation(object x, object y)
    {
      this.x = x;
      this.y = y;
    }
  }
}
