// Loggers this part creates (BasicCalcEngine).
[assembly: PRITANEX.Logger.Register("BasicCalcEngine")]
