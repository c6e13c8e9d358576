/*
 * Builds a user session whose connection settings come from BocifModel.Current.Settings rather
 * than from dialogs or stored configuration, and which passes request progress on to one
 * registered callback. The constructor creates the progress handler delegate once, and
 * RegisterProgressCallback uses that same delegate to subscribe to or unsubscribe from the
 * Notifications event. OnRequestProgress turns each event into ProgressCallbackArgs for whichever
 * callback is stored at that moment. The apply, save, channel and dialog steps are overridden with
 * empty bodies.
 */
using System;
using System.Collections.Generic;
using ZenvoVo;

namespace LanvoTo.Client.Advanced
{
    public class AdvancedUserSession : UserSession
    {
        /// <summary>
        /// Holds the latest callback; OnRequestProgress reads it on each event, so replacing it
        /// takes effect without resubscribing.
        /// </summary>
        private Action<ProgressCallbackArgs> callbackHandler;
        private EventHandler<LanvoTo.WebTime.Bocif.Client.RequestProgressEventArgs> onRequestProgress;

        public AdvancedUserSession(IAddressResolver resolver) : base(null, resolver)
        {
            onRequestProgress = new EventHandler<LanvoTo.WebTime.Bocif.Client.RequestProgressEventArgs>(OnRequestProgress);
        }

        public override void RegisterProgressCallback(Action<ProgressCallbackArgs> callback)
        {
            // With no Notifications object the method returns before storing the callback, so the
            // previously stored callback stays.
            if (LanvoTo.WebTime.DataModels.BocifModel.Current.Notifications == null)
            {
                return;
            }
            this.callbackHandler = callback;
            // A non-null callback subscribes the handler; null unsubscribes it, so null is how a
            // caller stops progress reports.
            if (this.callbackHandler != null)
            {
                LanvoTo.WebTime.DataModels.BocifModel.Current.Notifications.UndispatchedRequestProgress += this.onRequestProgress;
            }
            else
            {
                LanvoTo.WebTime.DataModels.BocifModel.Current.Notifications.UndispatchedRequestProgress -= this.onRequestProgress;
            }
        }

        private void OnRequestProgress(object sender, LanvoTo.WebTime.Bocif.Client.RequestProgressEventArgs e)
        {
            // Copying the field to a local means a callback cleared between the null check and the
            // call cannot be invoked as null.
            Action<ProgressCallbackArgs> action = this.callbackHandler;
            if (action != null)
            {
                action(new ProgressCallbackArgs
                {
                    Current = e.Completed,
                    Total = e.Total
                });
            }
        }

		/// <summary>
		/// Builds a list with exactly one connection from the current settings.
		/// </summary>
		protected override void SM_ParseConfiguration(SessionMachineContext context)
		{
			context.Connections = new ServerConnections
			{
                Connections = new List<ServerConnection>
                {
                    new ServerConnection
                    {
                        HostName = LanvoTo.WebTime.DataModels.BocifModel.Current.Settings.Uri.ToString(),
                        AuthenicationMode = String.IsNullOrEmpty(LanvoTo.WebTime.DataModels.BocifModel.Current.Settings.Username) ? AuthenticationMode.Domain : AuthenticationMode.StandAlone
                    }
                }
			};
			// The current connection is always the single entry just created.
			context.CurrentConnection = context.Connections.Connections[0];
            context.UserName = LanvoTo.WebTime.DataModels.BocifModel.Current.Settings.Username;
            context.Password = LanvoTo.WebTime.DataModels.BocifModel.Current.Settings.Password;
		}

        /// <summary>
        /// These overrides do no work, so configuration is never applied or saved, and no channel
        /// or dialog step runs in this session.
        /// </summary>
        protected override void SM_ApplyConfiguration(SessionMachineContext context)
        {
        }

        protected override void ConfigureClientChannel(bool isDomain)
        {
        }

        protected override void SM_SaveConfiguration(SessionMachineContext context)
        {
        }

        protected override void SM_ShowLogonDialog(SessionMachineContext context)
        {
        }

        protected override void SM_ShowServerDialog(SessionMachineContext context)
        {
        }
    }
}
