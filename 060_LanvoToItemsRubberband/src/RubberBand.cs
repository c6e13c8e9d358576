/*
 * Declares a class with no fields, whose parameterless constructor does nothing.
 */
namespace LanvoTo.Items.Rubberband
{
   public class RubberBand
   {
      public RubberBand()
      {
      }
   }
}
