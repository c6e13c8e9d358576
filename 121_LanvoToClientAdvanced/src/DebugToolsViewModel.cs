/*
 * Offers developer tools: a command that forces a full garbage collection and one that fails a
 * parse on purpose so the error dialog can be seen, with IsVisible true only in DEBUG builds.
 */
using System;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced {

    public class DebugToolsViewModel : ViewModel {
        
        private bool isVisible;

        public DebugToolsViewModel(ViewModel parent) {
            EnableIfDebug();
            // Collect, wait for finalizers, then collect again, so objects released by the
            // finalizers that just ran are reclaimed too.
            this.GarbageCollectCommand = new DelegateCommand(()=> { GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect(); });
            this.ShowErrorDialogCommand = new DelegateCommand(() => 
            {
                try
                {
                    double.Parse("hello!");
                }
                catch (Exception x)
                {
                    ViewService.GetService<IMessageBoxService>().ShowOk(this, "An unexpected error has occured.", x.ToString());
                }
            });
        }

        /// <summary>
        /// Calls are dropped from builds without the DEBUG symbol, so isVisible stays false there.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void EnableIfDebug() {
            isVisible = true;
        }

        public ICommand GarbageCollectCommand { get; private set; }
        public ICommand ShowErrorDialogCommand { get; private set; }

        public bool IsVisible {
            get {
                return isVisible;
            }
        }

    }
}
