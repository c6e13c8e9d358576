/*
 * Installs, uninstalls, starts and stops a Windows service, doing each action on a thread pool
 * thread. After each action it re-reads the service's status and raises StatusChanged through the
 * dispatcher's Invoke. Credentials and dependencies are copied into a freshly built installer tree
 * on each install or uninstall, so they must be set before that call is queued. Install and
 * uninstall failures are kept in one field that GetLastError reads and clears; start and stop
 * discard failures, so callers see the outcome only in IsRunning and IsInstalled.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Threading;

namespace TsMasterConfig
{
	public class MasterService
	{
		private FormsDispatcher dispatcher;
		private bool isRunning;
		private bool isInstalled;
		private string serviceUsername;
		private string servicePassword;
		private string[] serviceDependencies;
		private Exception lastError;
		private event EventHandler statusChanged;

		public MasterService(FormsDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Refresh()
		{
			// Only re-reads status; the event is raised after UpdateStatus so handlers see the new
			// flags.
			ThreadPool.QueueUserWorkItem(delegate {
				UpdateStatus();
				RaiseStateChangedEvent();
			});
		}

		public void SetCredentials(string username, string password)
		{
			this.serviceUsername = username;
			this.servicePassword = password;
		}

		public void SetDependencies(string[] dependencies)
		{
			this.serviceDependencies = dependencies;
		}

		public bool IsRunning
		{
			get { return this.isRunning; }
		}

		public bool IsInstalled
		{
			get { return this.isInstalled; }
		}

		public bool HasError
		{
			get { return this.lastError != null; }
		}

		public Exception GetLastError()
		{
			// Reading clears the stored failure, so HasError turns false and a second call returns
			// null until another install or uninstall fails.
			Exception error = this.lastError;
			this.lastError = null;
			return error;
		}

		public event EventHandler StatusChanged {
			add { this.statusChanged += value; }
			remove { this.statusChanged -= value; }
		}

		public void Install()
		{
			ThreadPool.QueueUserWorkItem(delegate {
				try {
					Installer installer = GetInstaller();
					installer.Install(new System.Collections.Hashtable());
				} catch (Exception exception) {
					// The status update and event still follow a failure, so handlers should check
					// HasError to tell success from failure.
					this.lastError = exception;
				}
				UpdateStatus();
				RaiseStateChangedEvent();
			});
		}

		public void Uninstall()
		{
			ThreadPool.QueueUserWorkItem(delegate {
				try {
					ServiceController service = GetServiceController();
					// Reading Status on a service that does not exist throws, so the uninstall is
					// skipped and that exception is stored instead.
					if (service.Status == ServiceControllerStatus.Running)
						service.Stop();
					Installer installer = GetInstaller();
					installer.Uninstall(null);
				} catch (Exception exception) {
					this.lastError = exception;
				}
				UpdateStatus();
				RaiseStateChangedEvent();
			});
		}

		private Installer GetInstaller()
		{
			// A single AssemblyInstaller for the application, wrapped in a TransactedInstaller so
			// a failed step is rolled back. Credentials apply only when a non-empty username was
			// set; otherwise the assembly's own account settings stay.
			System.Configuration.Install.Installer[] installers = new Installer[] { new System.Configuration.Install.AssemblyInstaller(ConfigurationState.DefaultApplicationName, null) };
			
			if (!string.IsNullOrEmpty(this.serviceUsername))
				UpdateProcessInstaller(installers[0]);
			if (this.serviceDependencies != null)
				UpdateServiceDependencies(installers[0]);

			return new TransactedInstaller {
				Installers = {
					installers[0]
				}
			};
		}

		private void UpdateServiceDependencies(System.Configuration.Install.Installer installer)
		{
			if (installer is System.ServiceProcess.ServiceInstaller)
				((System.ServiceProcess.ServiceInstaller) installer).ServicesDependedOn = this.serviceDependencies;
			
			// Recurses through the whole child tree so a ServiceInstaller nested at any depth gets
			// the dependencies.
			foreach (System.Configuration.Install.Installer other in installer.Installers)
				UpdateServiceDependencies(other);
		}

		private void UpdateProcessInstaller(System.Configuration.Install.Installer installer)
		{
			if (installer is System.ServiceProcess.ServiceProcessInstaller) {
				System.ServiceProcess.ServiceProcessInstaller processInstaller = (System.ServiceProcess.ServiceProcessInstaller) installer;
				processInstaller.Username = this.serviceUsername;
				processInstaller.Password = this.servicePassword;
				// A given username forces the User account type; the return stops descent below
				// this installer.
				processInstaller.Account = System.ServiceProcess.ServiceAccount.User;
				return;
			}

			if (installer is System.Configuration.Install.AssemblyInstaller) {
				string helpText = installer.HelpText;
			}

			foreach (System.Configuration.Install.Installer other in installer.Installers)
				UpdateProcessInstaller(other);
		}

		private void UpdateStatus()
		{
			try {
				// A missing service makes Status throw, which is read as not installed; any other
				// failure here is also reported as not installed and not running.
				this.isRunning = GetServiceController().Status == System.ServiceProcess.ServiceControllerStatus.Running;
				this.isInstalled = true;
			} catch {
				this.isRunning = false;
				this.isInstalled = false;
			}
		}

		private System.ServiceProcess.ServiceController GetServiceController()
		{
			return new System.ServiceProcess.ServiceController(ConfigurationState.DefaultServiceName);
		}

		public void Start()
		{
			ThreadPool.QueueUserWorkItem(delegate {
				try {
					ServiceController controller = GetServiceController();
					controller.Start();
					// Waits up to 30 seconds; a timeout or start failure is swallowed and the
					// status read next shows whatever state the service reached.
					controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
				} catch { }
				UpdateStatus();
				RaiseStateChangedEvent();
			});
		}
		
		public void Stop()
		{
			ThreadPool.QueueUserWorkItem(delegate {
				try {
					ServiceController controller = GetServiceController();
					controller.Stop();
					controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
				} catch { }
				UpdateStatus();
				RaiseStateChangedEvent();
			});
		}

		private void RaiseStateChangedEvent()
		{
			this.dispatcher.Invoke(new ThreadStart(delegate {
				// The handler is checked inside the invoked delegate, at the time it runs.
				if (this.statusChanged != null)
					this.statusChanged(this, EventArgs.Empty);
			}));
		}
	}
}
