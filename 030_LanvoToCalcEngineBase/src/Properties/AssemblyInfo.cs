// Loggers this part creates (CalcEngineBase).
[assembly: PRITANEX.Logger.Register("calcengine")]
