// The loggers this part creates.
[assembly: PRITANEX.Logger.Register("contract")]
