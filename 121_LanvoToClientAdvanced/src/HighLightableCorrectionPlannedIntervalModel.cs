/*
 * Wraps a planned correction interval with a temporary Guid and a highlight flag whose changes
 * raise PropertyChanged, so a bound view can restyle it.
 */
using System;
using System.ComponentModel;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    public class HighLightableCorrectionPlannedIntervalModel : CorrectionPlannedIntervalModel, INotifyPropertyChanged
    {
        private bool _isHighLighted;

        public HighLightableCorrectionPlannedIntervalModel(Guid id, ScheduleInterval interval) : base(interval)
        {
            TempId = id;
        }

        public Guid TempId { get; private set; }

        public bool IsHighLighted
        {
            get { return _isHighLighted; }
            set
            {
                // Only a real change raises the event, so setting the same value again notifies
                // nobody.
                if (value != _isHighLighted)
                {
                    _isHighLighted = value;
                    var propertyChanged = PropertyChanged;
                    if (propertyChanged != null)
                    {
                        propertyChanged(this, new PropertyChangedEventArgs("IsHighLighted"));
                    }
                }
            }
        }

        /// <summary>
        /// Because of new, handlers attached through a base-typed reference subscribe to the base
        /// event and never receive these notifications.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
    }
}
