using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics;
using PRITANEX.Logger;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using LanvoTo.Bocif;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// A query context for service method calls.
	/// <para />
	/// Create it with "using(QueryContext.Create(...)) {}".
	/// This will create an authorization context, which is needed for method calls.
	/// </summary>
	public class QueryContext : IDisposable
	{
		private static Log log = LogHandler.CreateLogger("query");

		// Note: the databasecontext needs to be initialized as thread local because it contains
		// things like transactions and connections that should for sure not be interleaved.
		// That besides the fact that they aren't supposed to be thread-safe anyway.
		[ThreadStatic]
		private static QueryContext current;

		// Base data
		LanvoTo.Bocif.BocifService baseService;
		LanvoToDataContext dataContext;
		IAuthorizationProvider authorizationProvider;
		INotificationService notificationService;

		// View options
		ViewPeriod viewPeriod;
		ViewFilter viewFilter;
		Dictionary<string, string> parameters;
		TimeZoneInfo timeZoneInfo;
		OrganizationIdentifier oid;

		// Caches
		EntityCache entityCache;
		List<DateTime> changedDates;
		CalcEngineCache calcEngineCache;
		ContractCache contractCache;
		RightsAttributeCache attributeCache;
		PayrollSystemCache payrollCache;
		ImportSystemCache importCache;

		// Query related
		QueryPostActions postActions;
		IDisposable transaction;
		IDisposable batch;
		bool isCommitted;

		// Debug
		Stopwatch debugTimer;
		string debugDescription;
		bool isFullReportQuery;

		/// <summary>
		/// Create a new query context. Needed for service methods.
		/// </summary>
		/// <param name="service">The bocif service requesting the context.</param>
		/// <param name="viewPeriod">Which data period to fetch.</param>
		public static IDisposable Create(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod)
		{
			// Overloads all funnel into the hidden creator; the flags are, in order, start
			// transaction, start batch and service authorization.
			return Create(service, oid, viewPeriod, null, false, false, false, null, null);
		}

		/// <summary>
		/// Create a new query context, with a transaction.
		/// </summary>
		/// <param name="service">The bocif service requesting the context.</param>
		/// <param name="viewPeriod">Which data period to fetch.</param>
		public static IDisposable CreateWithTransaction(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, TimeZoneInfo timeZoneInfo)
		{
			// Starts a database transaction owned by the context; Dispose disposes it, and Commit
			// commits it.
			return Create(service, oid, viewPeriod, null, true, false, false, null, timeZoneInfo);
		}

		/// <summary>
		/// Create a new query context, with a transaction.
		/// </summary>
		/// <param name="service">The bocif service requesting the context.</param>
		/// <param name="viewPeriod">Which data period to fetch.</param>
		public static IDisposable CreateWithTransaction(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod)
		{
			return Create(service, oid, viewPeriod, null, true, false, false, null, null);
		}

		/// <summary>
		/// Create a new query context, with Batch.
		/// </summary>
		/// <param name="service">The bocif service requesting the context.</param>
		/// <param name="viewPeriod">Which data period to fetch.</param>
		public static IDisposable CreateWithBatch(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, Dictionary<string, string> parameters)
		{
			// Starts a database batch rather than a transaction, so Commit finds no transaction to
			// commit.
			return Create(service, oid, viewPeriod, null, false, true, false, parameters, null);
		}

		/// <summary>
		/// Create a new query context, with Batch.
		/// </summary>
		/// <param name="service">The bocif service requesting the context.</param>
		/// <param name="viewPeriod">Which data period to fetch.</param>
		public static IDisposable CreateWithBatch(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, Dictionary<string, string> parameters, TimeZoneInfo timeZoneInfo)
		{
			return Create(service, oid, viewPeriod, null, false, true, false, parameters, timeZoneInfo);
		}

		/// <summary>
		/// Create a new query context with a description.
		/// </summary>
		public static IDisposable Create(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription)
		{
			return Create(service, oid, viewPeriod, debugDescription, false, false, false, null, null);
		}

		/// <summary>
		/// Create a new query context with a description.
		/// </summary>
		public static IDisposable Create(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription, bool cc3ServiceAuthority)
		{
			return Create(service, oid, viewPeriod, debugDescription, false, false, cc3ServiceAuthority, null, null);
		}

		/// <summary>
		/// Create a new query context with a description.
		/// </summary>
		public static IDisposable Create(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription, bool cc3ServiceAuthority, Dictionary<string, string> parameters)
		{
			return Create(service, oid, viewPeriod, debugDescription, false, false, cc3ServiceAuthority, parameters, null);
		}
		/// <summary>
		/// Create a new query context with a description.
		/// </summary>
		public static IDisposable CreateWithTransaction(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription)
		{
			return Create(service, oid, viewPeriod, debugDescription, true, false, false, null, null);
		}

		/// <summary>
		/// Create a new query context with a description.
		/// </summary>
		public static IDisposable CreateWithBatch(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription)
		{
			return Create(service, oid, viewPeriod, debugDescription, false, true, false, null, null);
		}

		/// <summary>
		/// Hidden creator.
		/// </summary>
		static IDisposable Create(BocifService service, OrganizationIdentifier oid, ViewPeriod viewPeriod, string debugDescription, bool startTransaction, bool startBatch, bool serviceAuthorization, Dictionary<string, string> parameters, TimeZoneInfo timeZoneInfo)
		{
			// Check if a context already exists in this thread.
			if (current != null)
				throw new InvalidOperationException(Localization.GetText(Texts.QueryContextAlreadyExists));

			// Any failure while building the context resets the thread slot, so a later Create on
			// this thread is not refused as already existing.
			try
			{
				// Assigned before initialization finishes because GetService below reads through
				// CurrentContext, which throws while current is null.
				current = new QueryContext();

				// Initialize debugging.
				if (!String.IsNullOrEmpty(debugDescription))
				{
					// Timing is only started when a description is given, so the timer stays null
					// for undescribed contexts.
					current.debugTimer = Stopwatch.StartNew();
					current.debugDescription = debugDescription;
				}

				// Initialize basic data.
				current.baseService = service;
				// Order matters: baseService must be set before GetService is called further down.
				current.dataContext = service.DataContext;
				current.oid = oid;
				current.viewPeriod = viewPeriod;
				current.viewFilter = new ViewFilter();
				// Parameters is never null after creation; an absent dictionary becomes an empty
				// one.
				current.parameters = parameters ?? new Dictionary<string, string>();
				current.postActions = new QueryPostActions();
				current.timeZoneInfo = timeZoneInfo;
				current.changedDates = new List<DateTime>();
				current.attributeCache = RightsAttributeCache.Create();

				// Initialize context services.
				current.authorizationProvider = LanvoTo.WebTime.Bocif.Authorization.GetAuthorizationProvider(serviceAuthorization);
				// Every cache is new per context, so nothing cached outlives one service call.
				current.entityCache = new EntityCache();
				current.calcEngineCache = new CalcEngineCache();
				current.contractCache = new ContractCache();
				current.payrollCache = new PayrollSystemCache();
				current.importCache = new ImportSystemCache();

				// Get all services we need.
				current.notificationService = GetService<INotificationService>("LanvoTo.zalnebex.se/INotificationService");

				// Start DBMS batch and transaction.
				if (startBatch)
					current.batch = current.dataContext.Database.BeginBatch();
				// Batch and transaction are independent flags; when both are set the batch is
				// begun first, and Dispose also releases the batch first.
				if (startTransaction)
					current.transaction = current.dataContext.Database.BeginTransaction();
			}
			catch
			{
				current = null;
				throw;
			}

			// The caller must dispose the returned object, since only Dispose clears the thread
			// slot.
			return current;
		}

		/// <summary>
		/// Gets current QueryContext on existing thread.
		/// </summary>
		public static QueryContext GetCurrentContext()
		{
			// Unlike the private CurrentContext shorthand, this returns null instead of throwing
			// when no context exists.
			return QueryContext.current;
		}

		/// <summary>
		/// Sets current QueryContext on current thread.
		/// This is insanely dangerous, but at least this code means that the current context
		/// can statically be passed between threads in our code, which we have implemented
		/// a whole bunch of.
		/// </summary>
		public static void SetCurrentContext(QueryContext context)
		{
			// The field is thread static, so a context built on one thread must be set explicitly
			// on each other thread that uses it; passing null clears the slot.
			QueryContext.current = context;
		}

		/// <summary>
		/// Shorthand.
		/// </summary>
		static QueryContext CurrentContext
		{
			get
			{
				// Every static accessor goes through here, so using any of them outside a context
				// throws.
				if (current == null)
					throw new InvalidOperationException(Localization.GetText(Texts.QueryContextDoesNotExist));

				return current;
			}
		}

		/// <summary>
		/// Returns entity data context.
		/// </summary>
		public static LanvoToDataContext Entities
		{
			get { return CurrentContext.dataContext; }
		}

		/// <summary>
		/// Returns current organization identifier.
		/// </summary>
		public static OrganizationIdentifier OId
		{
			get { return CurrentContext.oid; }
		}

		/// <summary>
		/// Returns current viewperiod.
		/// </summary>
		public static ViewPeriod ViewPeriod
		{
			get { return CurrentContext.viewPeriod; }
		}

		/// <summary>
		/// Returns current view filter.
		/// </summary>
		public static ViewFilter ViewFilter
		{
			get { return CurrentContext.viewFilter; }
		}

		/// <summary>
		/// Returns parameters.
		/// </summary>
		public static Dictionary<string, string> Parameters
		{
			get { return CurrentContext.parameters; }
		}

		/// <summary>
		/// Returns authorization provider.
		/// </summary>
		public static IAuthorizationProvider Authorization
		{
			get { return CurrentContext.authorizationProvider; }
		}

		/// <summary>
		/// Returns rights property cache.
		/// </summary>
		public static RightsAttributeCache AttributeCache
		{
			get { return CurrentContext.attributeCache; }
		}

		/// <summary>
		/// Returns calc engine cache.
		/// </summary>
		public static CalcEngineCache CalcEngineCache
		{
			get { return CurrentContext.calcEngineCache; }
		}

		/// <summary>
		/// Returns contract cache.
		/// </summary>
		public static ContractCache ContractCache
		{
			get { return CurrentContext.contractCache; }
		}

		/// <summary>
		/// Returns payroll system cache.
		/// </summary>
		public static PayrollSystemCache PayrollCache
		{
			get { return CurrentContext.payrollCache; }
		}

		/// <summary>
		/// Returns import system cache.
		/// </summary>
		public static ImportSystemCache ImportCache
		{
			get { return CurrentContext.importCache; }
		}

		/// <summary>
		/// Returns entity cache.
		/// </summary>
		public static EntityCache EntityCache
		{
			get { return CurrentContext.entityCache; }
		}

		/// <summary>
		/// Returns query post actions.
		/// </summary>
		public static QueryPostActions PostActions
		{
			get { return CurrentContext.postActions; }
		}

		/// <summary>
		/// Returns true if query context has committed and is no longer complete readable.
		/// </summary>
		public static bool IsCommitted
		{
			get { return CurrentContext.isCommitted; }
		}

		/// <summary>
		/// Returns session id.
		/// </summary>
		public static string SessionId
		{
			get
			{
				// Null when the thread principal is not a session principal; progress is then not
				// reported.
				ISessionPrincipal principal = Thread.CurrentPrincipal as ISessionPrincipal;
				return principal != null ? principal.Session : null;
			}
		}

		/// <summary>
		/// Returns a time zone information for the current context
		/// This is currently only used when calls are made from the payrollsystem outside of the Organization Time Zone
		/// </summary>
		public static TimeZoneInfo TimeZoneInfo
		{
			get { return CurrentContext.timeZoneInfo; }
		}

		/// <summary>
		/// Accessor method to set full report query
		/// Set this to true, whenever you know for sure that the query is a full report query 
		/// </summary>
		public static bool IsFullReportQuery
		{
			get { return CurrentContext.isFullReportQuery; }
			set { CurrentContext.isFullReportQuery = value; }
		}

		/// <summary>
		/// Creates a list of dates, the client can do that easily, by checking the changed elements
		/// </summary>
		public static List<System.DateTime> ChangedDates
		{
			get { return CurrentContext.changedDates; }
		}
		/// <summary>
		/// Returns a component returned by the other component service.
		/// </summary>
		public static T GetService<T>(string uri)
		{
			return CurrentContext.baseService.GetComponent<T>(uri);
		}

		/// <summary>
		/// Notify application that work has started or has made progress.
		/// <para />
		/// 0 = Not completed or not started, or started.
		/// total = Completed.
		/// -1 = Not started, or completed.
		/// Anything else = Work performed.
		/// </summary>
		public static void NotifyProgress(int completed, int total)
		{
			// Progress notices are dropped without error when there is no session or no
			// notification service.
			if (SessionId != null && CurrentContext.notificationService != null)
			{
				CurrentContext.notificationService.NotifyProgress(SessionId, completed, total);
			}
		}

		/// <summary>
		/// Commit query in current context.
		/// <para />
		/// Execute pre-commit actions before commit and post-commit after commit.
		/// </summary>
		public static void Commit()
		{
			// Pre-commit actions run while the transaction is still open; if one throws, nothing
			// is committed and IsCommitted stays false.
			CurrentContext.postActions.ExecutePreCommit();

			// Commit any transaction that exists, which might not necessarily be the case.
			if (CurrentContext.transaction != null)
				CurrentContext.dataContext.Database.Commit();

			// Set before post-commit actions run, so those actions see IsCommitted as true.
			CurrentContext.isCommitted = true;

			CurrentContext.postActions.ExecutePostCommit();
		}

		/// <summary>
		/// Close query in current context.
		/// <para />
		/// Note: this is automatic when used with "using(QueryContext.Create(...)) {}".
		/// </summary>
		public void Dispose()
		{
			// Release order is authorization provider, then batch, then transaction.
			if (authorizationProvider != null)
			{
				authorizationProvider.Dispose();
			}

			if (batch != null)
			{
				batch.Dispose();

			}
			if (transaction != null)
			{
				transaction.Dispose();
			}

			// Entities reads the thread's current context rather than this instance, so this
			// throws if the slot was cleared before Dispose.
			if (Entities.Database.IsInTransaction)
			{
				log.Warn("Entity context still has open transaction.");
			}

			// Clearing the slot lets the next Create on this thread succeed.
			current = null;
		}
	}
}
