// Loggers this assembly creates; PRITANEX.Logger checks them in DEBUG builds.
[assembly: PRITANEX.Logger.Register("orm")]
[assembly: PRITANEX.Logger.Register("orm.mssql")]
