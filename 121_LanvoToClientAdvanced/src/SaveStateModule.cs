/*
 * Decides what happens to unsaved edits in the parent's correction view model. When an edit is in
 * progress and no save is running, the user is asked a yes/no question. OK ends the edit and
 * attaches one-shot callbacks to its finish and error events; any other answer cancels the edit.
 */
namespace LanvoTo.Client.Advanced
{
    using M3.Presentation.ViewModel;
    using System;
    using System.Windows;

    public class SaveStateModule
    {
        private MessageBoxHelper messageBox;

        private OrganizationViewModel parent;

        public bool IsEmployeeInEditMode { get; set; }

        public SaveStateModule(OrganizationViewModel _parent)
        {
            this.parent = _parent;
            this.messageBox = new MessageBoxHelper();
        }

        public bool QueryPendingChanges(EventHandler eventHandler, EventHandler errorHandler)
        {
            // No prompt is shown and false is returned when nothing is being edited or a save is
            // already in progress.
            if (this.parent.CorrectionViewModel.IsNotEditing ||
                this.parent.CorrectionViewModel.ModelState == ViewModelState.Saving)
            {
                return false;
            }

            // Only MessageBoxResult.OK counts as consent to save; any other result discards the
            // edits.
            if (this.messageBox.ShowYesNo(this.parent, "Det finns osparade uppdateringar. Vill du spara dessa innan du fortsätter?") == MessageBoxResult.OK)
            {
                // The handlers are attached before SaveChanges, so a finish or error raised during
                // EndEdit is not missed.
                this.RegisterSaveEventHandlers(eventHandler, errorHandler);
                this.SaveChanges();
                return true;
            }
            else
            {
                this.CancelChanges();
            }

            return false;
        }

        public void CancelChanges()
        {
            // The IsEditing guard makes this a no-op when no edit is open.
            if (this.parent.CorrectionViewModel.IsEditing)
            {
                this.parent.CorrectionViewModel.CancelEdit();
            }
        }

        public void SaveChanges()
        {
            if (this.parent.CorrectionViewModel.IsEditing)
            {
                this.parent.CorrectionViewModel.EndEdit();
            }
        }

        private void RegisterSaveEventHandlers(EventHandler eventHandler, EventHandler errorHandler)
        {
            // When both handlers are null nothing is subscribed, and the save runs without
            // callbacks.
            if (eventHandler != null || errorHandler != null)
            {
                // Both bridges are declared before they are assigned, so each lambda can refer to
                // the other when unsubscribing.
                EventHandler bridgeHandler = null;
                EventHandler bridgeErrorHandler = null;

                bridgeHandler = (s, a) =>
                {
                    if (eventHandler != null)
                    {
                        eventHandler(s, a);
                    }
                    // Each bridge removes both subscriptions, so whichever of finish or error
                    // fires first, neither bridge runs again for later saves.
                    this.parent.CorrectionViewModel.EditingFinished -= bridgeHandler;
                    this.parent.CorrectionViewModel.EditingError -= bridgeErrorHandler;
                }; 
                
                bridgeErrorHandler = (s, a) =>
                {
                    if (errorHandler != null)
                    {
                        errorHandler(s, a);
                    }
                    this.parent.CorrectionViewModel.EditingFinished -= bridgeHandler;
                    this.parent.CorrectionViewModel.EditingError -= bridgeErrorHandler;
                };

                this.parent.CorrectionViewModel.EditingFinished += bridgeHandler;
                this.parent.CorrectionViewModel.EditingError += bridgeErrorHandler;
            }
        }
    }
}
