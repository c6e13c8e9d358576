/*
 * Holds a start and an end time, with a date view and a time-of-day view of each, plus a selected
 * date that a command can set. Every assignment to Start or End first passes through an
 * overridable Coalesce step. Only a real change raises notifications and then calls the
 * overridable change hook, so subclasses can adjust values and react to edits.
 */
using System;
using System.Windows.Input;

using P = M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
  public class PaintableIntervalViewModel : P.ViewModel
  {
    protected DateTime start, end, selected;
    public ICommand SelectCommand { get; private set; }

    public PaintableIntervalViewModel(P.ViewModel parent, bool inheritWorker, DateTime start, DateTime end)
      : base(parent, inheritWorker)
    {
      this.start = start;
      this.end = end;
      // The command's DateTime parameter becomes SelectedDate.
      SelectCommand = new P.DelegateCommand<DateTime>(delegate(DateTime dt) { SelectedDate = dt; });
    }

    protected virtual void OnStartChanged(DateTime oldValue, DateTime newValue) { }

    protected virtual void OnEndChanged(DateTime oldValue, DateTime newValue) { }

    public virtual DateTime Start
    {
      get
      {
        return start;
      }
      set 
      {
        DateTime oldStart = start;
        // The adjusted value is what gets compared, so a value the subclass maps back to the
        // current start raises nothing.
        DateTime newStart = CoalesceStart(value);
        if (oldStart != newStart)
        {
          start = newStart;
          this.RaisePropertyChangedEvent("Start", "StartDate", "StartTime");
          OnStartChanged(oldStart, newStart);
        }
      }
    }

    public DateTime StartDate
    {
      get { return Start.Date; }
      // Keeps the time of day, e.g. a start at 09:15 moved to another date is still at 09:15.
      set { Start = value.Add(Start.TimeOfDay); }
    }

    public TimeSpan StartTime
    {
      get { return Start.TimeOfDay; }
      set { Start = Start.Date.Add(value); }
    }

    protected virtual DateTime CoalesceStart(DateTime newStart)
    {
      return newStart;
    }

    public virtual DateTime End
    {
      get
      {
        return end;
      }
      set 
      {
        DateTime oldEnd = end;
        DateTime newEnd = CoalesceEnd(value);
        if (oldEnd != newEnd)
        {
          end = newEnd;
          this.RaisePropertyChangedEvent("End", "EndDate", "EndTime");
          OnEndChanged(oldEnd, newEnd);
        }        
      }
    }

    public DateTime EndDate
    {
      get { return End.Date; }
      set { End = value.Add(End.TimeOfDay); }
    }

    public TimeSpan EndTime
    {
      get { return End.TimeOfDay; }
      set { End = End.Date.Add(value); }
    }

    protected virtual DateTime CoalesceEnd(DateTime newEnd)
    {
      return newEnd;
    }

    /// <summary>
    /// Selects the last day the interval covers. An end exactly at midnight belongs to the day
    /// before, so an end at 00:00 selects the previous day, while 00:01 selects the end's own day.
    /// </summary>
    public virtual void SelectDefault()
    {
      DateTime end = End;
      if (end.TimeOfDay != TimeSpan.Zero)
        SelectedDate = End.Date;
      else
        SelectedDate = End.Date.AddDays(-1);
    }

    public DateTime SelectedDate
    {
      get { return selected; }
      set 
      { 
        // Raises a notification on every assignment, even when the value is unchanged.
        selected = value;
        this.RaisePropertyChangedEvent("SelectedDate");
      }
    }

    public virtual bool IsOverlapping(DateTime a, DateTime b)
    {
      // Uses a half-open test, so an interval that only touches [a, b), with End equal to a, does
      // not overlap.
      return End > a && Start < b;
    }
    public virtual Object Clone()
    {
      // The base class returns null; only subclasses produce copies.
      return null;
    }
  }
}
