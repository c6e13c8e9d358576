/*
 * Wraps one WorkdayNote for editing. Setters write straight into the wrapped note and raise change
 * notifications. Clone gives an independent copy, so edits can be made without touching the
 * original until it is wanted.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class CorrectionNoteModel : ViewModel
    {
        private WorkdayNote note;
        private bool isSelected;

        public CorrectionNoteModel(ViewModel parent, WorkdayNote note)
            : base(parent)
        {
            this.note = note;
        }

        public DateTime Date
        {
            get
            {
                // Only the date part; the time of day is dropped.
                return note.Time.Date;
            }
        }

        public DateTime DateTime
        {
            get
            {
                return note.Time;
            }
            set
            {
                // Writes through to the wrapped note, so anyone else holding this note instance
                // sees the change.
                note.Time = value;
                RaisePropertyChangedEvent<Object>(() => this.DateTime);
            }
        }

        public String Text
        {
            get
            {
                return note.Text;
            }
            set
            {
                note.Text = value;
                RaisePropertyChangedEvent<Object>(() => this.Text);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChangedEvent<Object>(() => this.IsSelected);
            }
        }

        public bool IsBackground
        {
            get
            {
                // Constant false; the registration model returns IsDeleted for the same property.
                return false;
            }
        }

        public CorrectionNoteModel Clone()
        {
            // A new WorkdayNote is built with TimeSpecified forced to true, so the copy always
            // sends its time, whatever flag the source had.
            return new CorrectionNoteModel(this.ParentModel, 
                new WorkdayNote 
                { 
                    Text = note.Text, 
                    Time =  note.Time, 
                    TimeSpecified = true 
                });
        }

        public WorkdayNote GetNote()
        {
            // Returns the wrapped instance itself, including any edits made through the setters.
            return note;
        }
    }
}
