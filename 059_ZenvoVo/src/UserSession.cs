/*
 * Runs a client session as a state machine loaded from an embedded graphml resource. Public calls
 * such as Invoke, EnqueueInvocation, Logoff and ChangeServer wrap their arguments in private event
 * objects and pass them to HandleEvent. The SM_ action methods and the SMF_ predicates work on the
 * shared SessionMachineContext and read the current event back from context.Event. Remote calls
 * run on thread-pool threads, impersonating the logged-on user's token when there is one, with
 * caches for remote objects and results. A separate worker thread drains a queue of background
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using PRITANEX.Shared.Remoting;

namespace ZenvoVo
{
	public class UserSession : MarshalByRefObject, IUserSession, IIdentityProvider
	{
		/// <summary>
		/// Process-wide session slot that callers set and read; nothing in this class assigns it.
		/// </summary>
		private static IUserSession current = null;

		public static IUserSession Current
		{
			get { return UserSession.current; }
			set { UserSession.current = value; }
		}

		private AuthenticationIdentity authenticationIdentity;
		private event EventHandler identityChanged = null;

		/// <summary>
		/// Keyed by the cache key plus the result type, so one key used with two result types gives
		/// two separate entries.
		/// </summary>
		private Dictionary<KeyValuePair<string, Type>, object> resultObjectCache = new Dictionary<KeyValuePair<string, Type>, object>();
		/// <summary>
		/// Keyed by relative URI only, and emptied whenever SM_ClearObjectCache runs.
		/// </summary>
		private Dictionary<string, object> remoteObjectCache = new Dictionary<string, object>();
		/// <summary>
		/// Background requests that AsyncWorker consumes; every access locks the queue itself.
		/// </summary>
		private Queue<InvocationRequest> requests = new Queue<InvocationRequest>();

		/// <summary>
		/// Handed from SM_Invoke to InvocationWorker; locking this instance keeps the dialog
		/// creation and the worker's final signal from overlapping.
		/// </summary>
		private class InvocationContext
		{
			public string RelativeUri;
			public Delegate Action;
			public object Result;
			public Exception Exception;
			public Thread AsyncThread;
			public AutoResetEvent WaitHandle;
			public BlockingDelayDialog DelayDialog;
			public Type RemoteObjectType;
			public IntPtr UserToken;
		}

		/// <summary>
		/// The event classes carry the arguments of each public call; SM_ methods cast
		/// context.Event back to the expected type.
		/// </summary>
		private class ReadConfigurationEvent
		{
			public string Filename;
		}

		private class ApplyConfigurationEvent
		{
		}

		private class LogoffEvent
		{ }

		private class ChangeServerEvent
		{ }

		private class InvokeEvent
		{
			public string RelativeUri;
			public string ResultCacheKey;
			public Delegate Action;
			public Type RemoteObjectType;
			public string RequestDescription;
			public Type ResultType;
			public TimeSpan Timeout;
		}

		private class InvokeRequestEvent
		{
			public InvocationRequest Request;
		}

		/// <summary>
		/// Shared state for the state machine: dialogs, the selected connection, credentials, the
		/// last error text, the logon token and the background worker's control fields.
		/// </summary>
		protected class SessionMachineContext : MachineContext
		{
			public LogonDialog LogonDialog;
			public ServerDialog ServerDialog;
			public ServerConnections Connections;
			public ServerConnection CurrentConnection;
			public string ConfigurationFilename;
			public string Domain;
			public string UserName;
			public string Password;
			public string LastErrorString;
			public bool IsDomainAuthenticated;
			public IntPtr UserToken;

			/// <summary>
			/// AsyncWorkerEnabled is the loop flag for AsyncWorker, and AsyncWorkerCompleted is set
			/// when that loop ends so SM_StopAsyncWorker can wait for it.
			/// </summary>
			public Thread AsyncWorker;
			public bool AsyncWorkerEnabled;
			public AutoResetEvent AsyncWorkerCompleted;
		}

		private object remotingConfigurationLock = new object();

		/// <summary>
		/// The resolver is stored before the machine starts because SM_ClearObjectCache may reset
		/// it during the first transitions. The read-configuration event then starts processing
		/// from the Init state.
		/// </summary>
		public UserSession(string configurationFile, IAddressResolver addressResolver)
		{
			this.addressResolver = addressResolver;

			this.InitializeStateMachine();
			ReadConfigurationEvent e = new ReadConfigurationEvent();
			e.Filename = configurationFile;
			this.stateMachine.HandleEvent(e);
		}

		/// <summary>
		/// The exception descriptions registered here supply StateException.Description, which
		/// SM_Invoke copies into LastErrorString for the dialogs. The start state is set only after
		/// the machine has been deserialized.
		/// </summary>
		private void InitializeStateMachine()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			using (XmlReader reader = XmlReader.Create(assembly.GetManifestResourceStream("ZenvoVo.UserSession.graphml")))
			{
				this.stateMachine = StateMachine<SessionMachineContext>.Deserialize(reader, this);
			}

			StateException.AddExceptionDescription(typeof(InvalidCredentialException), LocalizedStrings.MessageInvalidCredentials);
			StateException.AddExceptionDescription(typeof(UnauthorizedAccessException), LocalizedStrings.MessageUnauthorizedAccess);
			StateException.AddExceptionDescription(typeof(SocketException), LocalizedStrings.MessageConnectionError);
			StateException.AddExceptionDescription(typeof(TimeoutException), LocalizedStrings.MessageTimeout);
			this.stateMachine.SetStartState("Init");
		}

		#region IUserSession Members

		public void SaveStateMachine(string filename)
		{
			XmlWriterSettings mySettings = new XmlWriterSettings();
			mySettings.Encoding = Encoding.UTF8;
			mySettings.Indent = true;

			using (XmlWriter writer = XmlWriter.Create(filename, mySettings))
			{
				this.stateMachine.Serialize(writer);
			}
		}

		/// <summary>
		/// Uses TimeSpan.MaxValue as the timeout, which is passed on to the delay dialog.
		/// </summary>
		public R Invoke<R, T>(string description, string relativeUri, string resultCacheKey, Action<R, T> action)
		{
			return this.Invoke<R, T>(description, relativeUri, resultCacheKey, TimeSpan.MaxValue, action);
		}

		/// <summary>
		/// T is the remote object type given to the action, and R is the result type, which is also
		/// part of the cache key. State failures reach the caller only as
		/// OperationAbortedException: a TransitionException aborts without a message, a user abort
		/// is rethrown, and any other error is first shown in a modal ErrorDialog. Exceptions that
		/// are not StateException pass through unchanged.
		/// </summary>
		public R Invoke<R, T>(string description, string relativeUri, string resultCacheKey, TimeSpan timeout, Action<R, T> action)
		{
			InvokeEvent e = new InvokeEvent();
			e.RelativeUri = relativeUri;
			e.ResultCacheKey = resultCacheKey;
			e.Action = action;
			e.RemoteObjectType = typeof(T);
			e.ResultType = typeof(R);
			e.RequestDescription = description;
			e.Timeout = timeout;

			object r = null;

			try
			{
				r = this.stateMachine.HandleEvent(e);
			}
			catch (StateException stateException)
			{
				Exception innerException = stateException.InnerException;

				if (innerException is TransitionException)
				{
					throw new OperationAbortedException();
				}
				else if (innerException is OperationAbortedException)
				{
					throw innerException;
				}
				else
				{
					ErrorDialog d = new ErrorDialog(innerException);
					d.ShowDialog();
					throw new OperationAbortedException();
				}
			}

			// A null result becomes default(R); for example R = int gives 0.
			if (r != null)
				return (R)r;
			else
				return default(R);
		}

		/// <summary>
		/// The request is only queued or merged here; AsyncWorker executes it later if it is
		/// running.
		/// </summary>
		public void EnqueueInvocation(InvocationRequest request)
		{
			InvokeRequestEvent e = new InvokeRequestEvent();
			e.Request = request;

			this.stateMachine.HandleEvent(e);
		}

		/// <summary>
		/// Overridable hook; the base class ignores the callback.
		/// </summary>
		public virtual void RegisterProgressCallback(Action<ProgressCallbackArgs> callback)
		{ }

		public void Logoff()
		{
			this.stateMachine.HandleEvent(new LogoffEvent());
		}

		public void ChangeServer()
		{
			this.stateMachine.HandleEvent(new ChangeServerEvent());
		}

		#endregion

		#region State Machine functions

		protected virtual void SM_ApplyConfiguration(SessionMachineContext context)
		{
			// The channel is secured only for domain authentication.
			this.ConfigureClientChannel(context.CurrentConnection.AuthenicationMode == AuthenticationMode.Domain);
			string hostNameEndsWithSlash = context.CurrentConnection.HostName.EndsWith("/") ? string.Empty : "/";
			Uri uri = new Uri(context.CurrentConnection.HostName + hostNameEndsWithSlash);
			// Schemes other than tcp, tcps, http and https keep the resolver that is already set,
			// for example the one from the constructor.
			if (uri.Scheme == "tcp" || uri.Scheme == "tcps")
			{
				this.addressResolver = new RemotingUriResolver();
			}
			else if (uri.Scheme == "http" || uri.Scheme == "https")
			{
				this.addressResolver = new RestUriResolver();
			}
			this.addressResolver.SetBaseUri(uri);
			// Clears both caches and resets the new resolver, so no object from the previous
			// server is reused.
			this.SM_ClearObjectCache(context);
		}

		protected virtual void SM_ParseConfiguration(SessionMachineContext context)
		{
			ReadConfigurationEvent e = (ReadConfigurationEvent)context.Event;
			using (XmlTextReader reader = new XmlTextReader(e.Filename))
			{
				// With no resolver set, external entities and DTDs referenced by the file are not
				// fetched.
				reader.XmlResolver = null;
				context.Connections = ServerConnections.Deseriaize(reader);
			}

			// Exactly one connection is selected automatically; with none or several,
			// CurrentConnection stays unset until the server dialog picks one.
			if (context.Connections.Connections.Count == 1)
			{
				context.CurrentConnection = context.Connections.Connections[0];
			}

			context.ConfigurationFilename = e.Filename;
		}

		protected virtual void SM_SaveConfiguration(SessionMachineContext context)
		{
			// Any failure while writing is caught and dropped, so saving never raises an error
			// into the state machine.
			try
			{
				using (XmlTextWriter writer = new XmlTextWriter(context.ConfigurationFilename, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					context.Connections.Serialize(writer);
				}

			}
			catch (Exception)
			{ }
		}

		private void SM_Unconfigure(SessionMachineContext context)
		{
			context.LogonDialog = null;
			context.LastErrorString = null;
		}

		/// <summary>
		/// The connection predicates dereference CurrentConnection, so they apply only after a
		/// connection has been chosen.
		/// </summary>
		private bool SMF_IsDomain(SessionMachineContext context)
		{
			return context.CurrentConnection.AuthenicationMode == AuthenticationMode.Domain;
		}

		private bool SMF_IsStandAlone(SessionMachineContext context)
		{
			return context.CurrentConnection.AuthenicationMode == AuthenticationMode.StandAlone;
		}

		private bool SMF_HasSingleConnection(SessionMachineContext context)
		{
			return context.Connections != null && context.Connections.Connections.Count == 1;
		}

		/// <summary>
		/// The exact complement of SMF_HasSingleConnection, including the case where no
		/// configuration was read.
		/// </summary>
		private bool SMF_HasNoneOrManyConnections(SessionMachineContext context)
		{
			return context.Connections == null || !(context.Connections.Connections.Count == 1);
		}

		private bool SMF_IsDomainAuthenticated(SessionMachineContext context)
		{
			return context.IsDomainAuthenticated;
		}

		private bool SMF_IsNotDomainAuthenticated(SessionMachineContext context)
		{
			return !context.IsDomainAuthenticated;
		}

		private void SM_ShowExitDialog(SessionMachineContext context)
		{
			// Reset error
			if (MessageBox.Show(LocalizedStrings.MessageConfirmExit, LocalizedStrings.CaptionExit, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
			{
				// Cancel raises the abort exception instead of exiting, which leaves the
				// transition without success.
				throw new OperationAbortedException();
			}

			context.Error = null;
			Application.Exit();
		}

		protected virtual void SM_ShowServerDialog(SessionMachineContext context)
		{
			// The dialog is created once and reused on every later visit.
			if (context.ServerDialog == null)
			{
				context.ServerDialog = new ServerDialog(context.Connections);
			}

			try
			{
				context.ServerDialog.SetErrorMessage(context.LastErrorString);
				if (context.ServerDialog.ShowDialog() == DialogResult.OK)
				{
					context.CurrentConnection = context.ServerDialog.SelectedConnection;
				}
				else
				{
					throw new OperationAbortedException();
				}
			}
			finally
			{
				// The finally block clears the error even on cancel, so each error message is
				// shown only once.
				context.Error = null;
				context.LastErrorString = null;
			}
		}

		protected virtual void SM_ShowLogonDialog(SessionMachineContext context)
		{
			// Prefills the previous user name and domain; the domain field depends on the
			// connection's authentication mode.
			using (context.LogonDialog = new LogonDialog(context.UserName, context.CurrentConnection.AuthenicationMode == AuthenticationMode.Domain, context.Domain))
			{
				context.LogonDialog.SetLastError(context.LastErrorString);
				try
				{
					if (context.LogonDialog.ShowDialog() == DialogResult.OK)
					{
						context.Domain = context.LogonDialog.Domain;
						context.UserName = context.LogonDialog.UserName;
						context.Password = context.LogonDialog.Password;
					}
					else
					{
						throw new OperationAbortedException();
					}
				}
				finally
				{
					context.Error = null;
					context.LastErrorString = null;
				}
			}
		}

		private void SM_SetAuthentication(SessionMachineContext context)
		{
			// Replaces the identity returned by IIdentityProvider.GetIdentity and notifies
			// subscribers before the resolver receives the same credentials.
			this.authenticationIdentity = new AuthenticationIdentity(context.UserName, context.Password);
			if (this.identityChanged != null)
				this.identityChanged(this, EventArgs.Empty);

			this.addressResolver.SetCredentials(context.UserName, context.Password, context.Domain, context.CurrentConnection.AuthenicationMode == AuthenticationMode.Domain);
		}

		private void SM_ClearAuthentication(SessionMachineContext context)
		{
			this.authenticationIdentity = null;
			if (this.identityChanged != null)
				this.identityChanged(this, EventArgs.Empty);

			this.addressResolver.SetCredentials(null, null, null, false);

			// Caches are dropped so objects obtained under the old credentials are not reused.
			this.SM_ClearObjectCache(context);
		}

		private void SM_ClearObjectCache(SessionMachineContext context)
		{
			lock (this.remoteObjectCache)
			{
				this.remoteObjectCache.Clear();
			}

			lock (this.resultObjectCache)
			{
				this.resultObjectCache.Clear();
			}

			// The resolver may still be null when this runs early, hence the check.
			if (this.addressResolver != null)
				this.addressResolver.Reset();
		}

		private void SM_SetIsDomainAuthenticated(SessionMachineContext context)
		{
			context.IsDomainAuthenticated = true;
		}

		private void SM_ClearIsDomainAuthenticated(SessionMachineContext context)
		{
			context.IsDomainAuthenticated = false;
		}

		private void SM_LogonUser(SessionMachineContext context)
		{
			context.Error = null;
			// Interactive logon; the token stored in context.UserToken is what the invocation and
			// background workers impersonate. On failure the message is set before the throw so
			// the logon dialog can show it.
			if (!UnsafeNativeMethods.LogonUser(context.UserName, context.Domain, context.Password, SecurityLogonType.Interactive, 0, out context.UserToken))
			{
				context.LastErrorString = LocalizedStrings.MessageInvalidCredentials;
				throw new InvalidCredentialException();
			}
		}

		private void SM_LogoffUser(SessionMachineContext context)
		{
			UnsafeNativeMethods.CloseHandle(context.UserToken);
			// Zeroing the token makes later workers skip impersonation.
			context.UserToken = IntPtr.Zero;

			this.SM_ClearObjectCache(context);
		}

		private void SM_EnqueueInvocation(SessionMachineContext context)
		{
			InvokeRequestEvent e = (InvokeRequestEvent)context.Event;
			InvocationRequest request = e.Request;

			lock (this.requests)
			{
				// The first queued request that accepts the merge absorbs the new one; otherwise
				// it goes to the end. Holding the lock stops AsyncWorker from dequeuing during the
				// scan.
				foreach (var item in this.requests)
				{
					if (item.TryMerge(request))
						return;
				}

				this.requests.Enqueue(request);
			}
		}

		private void SM_Invoke(SessionMachineContext context)
		{
			InvokeEvent e = (InvokeEvent)context.Event;

			// A cache hit returns at once without starting a worker.
			if (e.ResultCacheKey != null)
			{
				object result;
				lock (this.resultObjectCache)
				{
					if (this.resultObjectCache.TryGetValue(new KeyValuePair<string, Type>(e.ResultCacheKey, e.ResultType), out result))
					{
						context.LastErrorString = null;
						context.Error = null;
						context.Result = result;

						return;
					}
				}
			}


			InvocationContext waitState = new InvocationContext();
			waitState.Action = e.Action;
			waitState.RelativeUri = e.RelativeUri;
			waitState.RemoteObjectType = e.RemoteObjectType;
			waitState.UserToken = context.UserToken;

			try
			{
				waitState.WaitHandle = new AutoResetEvent(false);
				ThreadPool.QueueUserWorkItem(new WaitCallback(this.InvocationWorker), waitState); // do work

				// Calls that finish within 500 ms show no dialog at all.
				if (!waitState.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(500.0), true)) // wait 1/2 sec
				{
					lock (waitState)
					{
						// Checked again under the lock: the worker takes the same lock before it
						// signals and dismisses, so either it finished already and no dialog is
						// made, or it will see DelayDialog and dismiss it.
						if (!waitState.WaitHandle.WaitOne(0, true))
						{
							waitState.DelayDialog = new BlockingDelayDialog(e.RequestDescription, e.Timeout);
						}
					}

					if (waitState.DelayDialog != null)
					{
						DialogResult r = waitState.DelayDialog.ShowDialog(); // show dialog
						// Cancel aborts the worker as a user abort, and Ignore aborts it as a
						// timeout; any other result means the worker dismissed the dialog and left
						// its own result.
						if (r == DialogResult.Cancel)
						{
							waitState.AsyncThread.Abort();
							waitState.Exception = new OperationAbortedException();
						}
						else if (r == DialogResult.Ignore)
						{
							waitState.AsyncThread.Abort();
							waitState.Exception = new TimeoutException();
						}
					}
				}
			}
			finally
			{
				lock (waitState)
				{
					// Disposed under the lock; the worker checks that the handle is not closed
					// before setting it.
					if (waitState.WaitHandle != null)
						waitState.WaitHandle.Dispose();
				}
			}

			// memorize Error
			if (waitState.Exception != null)
			{
				// Extract innermost exception from nested state exceptions
				Exception x;
				// Unwraps nested state exceptions; for example
				// StateException(StateException(SocketException)) gives SocketException, wrapped
				// once so Description uses its registered message.
				for (x = waitState.Exception; x is StateException && x.InnerException != null; x = x.InnerException)
				{ }

				StateException s = new StateException(x);

				context.LastErrorString = s.Description;
				throw s;
			}

			// memorize result
			if (e.ResultCacheKey != null)
			{
				lock (this.resultObjectCache)
				{
					this.resultObjectCache[new KeyValuePair<string, Type>(e.ResultCacheKey, e.ResultType)] = waitState.Result;
				}
			}

			context.LastErrorString = null;
			context.Error = null;
			context.Result = waitState.Result;
		}

		#endregion

		private IAddressResolver addressResolver;

		public T GetObject<T>(string relativeUri)
		{
			return (T)this.GetObject(typeof(T), relativeUri);
		}

		/// <summary>
		/// The resolver is called outside the lock, so concurrent misses for one URI may each
		/// create an object, and the last one stored stays cached.
		/// </summary>
		private object GetObject(Type objectType, string relativeUri)
		{
			// Get cached object
			object remoteObject;
			bool found;

			lock (this.remoteObjectCache)
			{
				found = this.remoteObjectCache.TryGetValue(relativeUri, out remoteObject);
			}

			// If not found, Connect object
			if (!found)
			{
				remoteObject = this.addressResolver.GetObject(objectType, relativeUri);

				// and memorize the new object
				lock (this.remoteObjectCache)
				{
					this.remoteObjectCache[relativeUri] = remoteObject;
				}
			}

			return remoteObject;
		}

		#region Invocation

		/// <summary>
		/// Runs on a pool thread. The thread is recorded so SM_Invoke can abort it, and the action
		/// receives the remote object as its only argument.
		/// </summary>
		private void InvocationWorker(object stateObj)
		{
			InvocationContext c = (InvocationContext)stateObj;
			c.AsyncThread = Thread.CurrentThread;

			WindowsImpersonationContext impersonationContext = null;
			try
			{
				if (c.UserToken != IntPtr.Zero)
					impersonationContext = WindowsIdentity.Impersonate(c.UserToken);

				// Connect object
				object remoteObject = this.GetObject(c.RemoteObjectType, c.RelativeUri);

				// invoke action
				try
				{
					c.Result = c.Action.DynamicInvoke(remoteObject);
				}
				catch (TargetInvocationException ex)
				{
					// Unwraps the reflection wrapper so the action's own exception reaches
					// SM_Invoke.
					throw new StateException(ex.InnerException);
				}
			}
			catch (ThreadAbortException ex)
			{
				// Cancels the abort so the pool thread can continue, and records the abort as the
				// call's exception.
				Thread.ResetAbort();
				c.Exception = ex;
			}
			catch (Exception ex)
			{
				c.Exception = ex;
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();

				// Under the lock, signals SM_Invoke if it is still waiting and closes any delay
				// dialog it created.
				lock (c)
				{
					if (!c.WaitHandle.SafeWaitHandle.IsInvalid && !c.WaitHandle.SafeWaitHandle.IsClosed)
						c.WaitHandle.Set();
					if (c.DelayDialog != null)
						c.DelayDialog.Dismiss();
				}
			}
		}

		private void SM_StartAsyncWorker(SessionMachineContext context)
		{
			// The flag makes repeated starts harmless.
			if (!context.AsyncWorkerEnabled)
			{
				context.AsyncWorkerEnabled = true;
				context.AsyncWorkerCompleted = new AutoResetEvent(false);
				ThreadPool.QueueUserWorkItem(new WaitCallback(this.AsyncWorker), context);
			}
		}

		private void SM_StopAsyncWorker(SessionMachineContext context)
		{
			if (context.AsyncWorkerEnabled)
			{
				// The queue is emptied first so the worker picks up no more requests. The call
				// then waits until the worker's finally block signals before closing the event.
				lock (this.requests)
				{
					this.requests.Clear();
				}
				context.AsyncWorkerEnabled = false;
				context.AsyncWorkerCompleted.WaitOne();
				context.AsyncWorkerCompleted.Close();
			}

			// Caches are cleared even when no worker was running.
			SM_ClearObjectCache(context);
		}

		// run in thread
		private void AsyncWorker(object state)
		{
			SessionMachineContext context = (SessionMachineContext)state;

			context.AsyncWorker = Thread.CurrentThread;

			WindowsImpersonationContext impersonationContext = null;
			try
			{
				if (context.UserToken != IntPtr.Zero)
					impersonationContext = WindowsIdentity.Impersonate(context.UserToken);

				while (context.AsyncWorkerEnabled)
				{
					InvocationRequest request = null;
					lock (this.requests)
					{
						if (this.requests.Count > 0)
							request = this.requests.Dequeue();
					}

					if (request != null)
					{
						try
						{
							request.Execute();
						}
						catch (Exception)
						{ }
					}
					else
						Thread.Sleep(10);
				}

			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
				context.AsyncWorkerCompleted.Set();
			}
		}

		#endregion

		#region Configure Remoting

		protected virtual void ConfigureClientChannel(bool isDomain)
		{
			lock (this.remotingConfigurationLock)
			{
				// Remove old Channel
				if (this.tcpChannel != null)
				{
					// The previous channel is unregistered before a new one replaces it.
					ChannelServices.UnregisterChannel(this.tcpChannel);
				}

				// create new channel
				Hashtable ahash = new Hashtable();
				ahash["identityProvider"] = this;

				AuthenticatedClientSinkProvider acsp = new AuthenticatedClientSinkProvider(ahash, null);

				Hashtable bhash = new Hashtable();
				BinaryClientFormatterSinkProvider bcfsp = new BinaryClientFormatterSinkProvider(bhash, null);

				// Outgoing messages pass through the binary formatter and then the authenticated
				// sink, which gets this session as its identity provider.
				bcfsp.Next = acsp;

				Hashtable chash = new Hashtable();
				// Port 0 lets the system choose the local port.
				chash["port"] = 0;
				chash["secure"] = isDomain;

				if (isDomain)
				{
					// Domain mode asks for a secure channel with signed messages, and registration
					// passes the same flag as ensureSecurity.
					chash["protectionLevel"] = ProtectionLevel.Sign;
				}

				this.tcpChannel = new TcpChannel(chash, bcfsp, null);
				ChannelServices.RegisterChannel(this.tcpChannel, isDomain);
			}
		}

		#endregion
		TcpChannel tcpChannel = null;

		#region IIdentityProvider Members

		AuthenticationIdentity IIdentityProvider.GetIdentity()
		{
			// Returns null after authentication has been cleared.
			return this.authenticationIdentity;
		}

		event EventHandler IIdentityProvider.IdentityChanged
		{
			add { this.identityChanged += value; }
			remove { this.identityChanged -= value; }
		}

		#endregion
		private StateMachine<SessionMachineContext> stateMachine;

	}
}
