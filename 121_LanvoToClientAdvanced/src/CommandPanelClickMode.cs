/*
 * Defines whether a command panel reacts to a single click or to a double click.
 */
namespace LanvoTo.Client.Advanced
{
  using System.Windows;
  using M3.Presentation;
  using M3.Presentation.ViewModel;
  using LanvoTo.WebTime.Bocif;

  public enum CommandPanelClickMode
  {
    SingleClick = 0,
    DoubleClick = 1,
  }
}
