// Loggers this part creates (TextFileImportFactory, TextFileImportTask).
[assembly: PRITANEX.Logger.Register("import.textfile")]
