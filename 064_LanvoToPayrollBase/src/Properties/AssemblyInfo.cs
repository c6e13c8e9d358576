// The logger the payroll base creates (PayrollBase.logger).
[assembly: PRITANEX.Logger.Register("payrollbase")]
