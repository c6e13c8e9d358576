// The logger names the TimeR terminal service creates.
[assembly: PRITANEX.Logger.Register("cc3")]
[assembly: PRITANEX.Logger.Register("cc3.converter")]
[assembly: PRITANEX.Logger.Register("cc3.ftp")]
[assembly: PRITANEX.Logger.Register("cc3.listener")]
[assembly: PRITANEX.Logger.Register("cc3.proxy")]
[assembly: PRITANEX.Logger.Register("cc3.thread")]
