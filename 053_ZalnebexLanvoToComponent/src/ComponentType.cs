/*
 * Lists the component kinds that IMaster.started can report to Master.
 */
namespace Zalnebex.LanvoTo.Component
{
   public enum ComponentType
   {
      CT_TestComponent,
      CT_Border,
      CT_Interior,
      CT_Server,
   }
}
