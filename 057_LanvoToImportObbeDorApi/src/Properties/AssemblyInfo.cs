// Loggers this part creates (ObbeDorApiImportFactory, ObbeDorImportTask).
[assembly: PRITANEX.Logger.Register("import.obbedor")]
