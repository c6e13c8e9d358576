// Logger names this assembly creates (checked in Debug builds).
[assembly: PRITANEX.Logger.Register("bocif.items")]
