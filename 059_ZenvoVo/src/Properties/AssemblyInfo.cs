// Logger names this assembly creates (LogHandler checks them in Debug builds).
[assembly: PRITANEX.Logger.Register("ZenvoVo")]
