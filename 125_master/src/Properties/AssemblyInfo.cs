using System.Reflection;

[assembly: AssemblyTitle("WebTimeServer")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: PRITANEX.Logger.Register("master")]
[assembly: PRITANEX.Logger.Register("master.cm")]
