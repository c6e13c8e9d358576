// Loggers this part creates (ImportSystemManager).
[assembly: PRITANEX.Logger.Register("import")]
