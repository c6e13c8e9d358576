/*
 * Declares the two modes Fill and Stack with the fixed values 0 and 1.
 */
namespace LanvoTo.Client.Advanced
{
  public enum StackMode
  {
    Fill = 0,
    Stack = 1
  }
}
