using System;

namespace Ayane
{
  /// <summary>
  /// Ends a run early with its SZS result.
  /// </summary>
  sealed class ResultException : Exception
  {
    public readonly Result result;

    public ResultException(Result result)
        : base(result.ToString())
    {
      this.result = result;
    }
  }
}
