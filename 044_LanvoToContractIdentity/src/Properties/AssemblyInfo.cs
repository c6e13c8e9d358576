// The loggers this part creates.
[assembly: PRITANEX.Logger.Register("IdentityContract")]
