/*
 * Variables carry no data, so distinct Var objects are told apart only by reference.
 */
namespace Ayane
{
  sealed class Var
  {
    public Var()
    {
    }
  }
}
