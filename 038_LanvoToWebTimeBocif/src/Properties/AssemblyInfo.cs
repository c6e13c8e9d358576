using System.Reflection;

// The file version VersionHelper reads and BocifService stores as "WebTimeServer.Version.LastRun".
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

// Logger names this assembly creates (LogHandler checks them in Debug builds).
[assembly: PRITANEX.Logger.Register("auth.cache")]
[assembly: PRITANEX.Logger.Register("bocif.cm")]
[assembly: PRITANEX.Logger.Register("bocif.rest")]
[assembly: PRITANEX.Logger.Register("bocif.service")]
[assembly: PRITANEX.Logger.Register("calc")]
[assembly: PRITANEX.Logger.Register("calc.eager")]
[assembly: PRITANEX.Logger.Register("calc.schedule")]
[assembly: PRITANEX.Logger.Register("notify")]
[assembly: PRITANEX.Logger.Register("query")]
[assembly: PRITANEX.Logger.Register("query.calcengine")]
[assembly: PRITANEX.Logger.Register("query.contract")]
[assembly: PRITANEX.Logger.Register("query.postaction")]
[assembly: PRITANEX.Logger.Register("resource.employee")]
[assembly: PRITANEX.Logger.Register("resource.employment")]
[assembly: PRITANEX.Logger.Register("resource.project")]
[assembly: PRITANEX.Logger.Register("resource.text")]
[assembly: PRITANEX.Logger.Register("text")]
[assembly: PRITANEX.Logger.Register("timing")]
