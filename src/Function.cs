namespace Ayane
{
  /// <summary>
  /// Compared by reference. A null name marks a skolem function, named when it is printed.
  /// </summary>
  sealed class Function
  {
    static int count;

    public string name;

    /// <summary>
    /// The precedence of the term ordering: a later Function ranks higher.
    /// </summary>
    public readonly int id = count++;

    public Function(string name)
    {
      this.name = name;
    }
  }
}
