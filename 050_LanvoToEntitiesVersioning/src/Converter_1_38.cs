/*
 * Shifts stored epoch-second timestamps from UTC to a Central European local offset, using a
 * helper scalar function created in the database. Three conversions are added: drop any existing
 * function, create it, then rewrite the listed columns of many tables through it. The update
 * depends on the function existing, so the three must execute in the order they are added. The
 * stored values stay plain INT seconds, and only the offset changes.
 */
using System.Text;
using DbUpgrader;

namespace LanvoTo.Entities.Versioning
{
    /// <summary>
    /// The function and the updates are separate texts because SQL Server scalar functions must be
    /// created in a batch of their own before another batch can call them.
    /// </summary>
    public class Converter_1_38 : DbConverter
    {
        public Converter_1_38()
        {
            //-- Conversion list (in chronological order)
            AddConversion(new DropUTC2CETFunction());
            // The create comes after the drop because CREATE FUNCTION fails when a function with
            // that name already exists, and SQL Server requires it to begin its own batch.
            AddConversion(new CreateUTC2CETFunction());
            // Calls dbo.UTCSecondsToCETDatetime on every row, so the create must already have
            // succeeded.
            AddConversion(new UpdateTablesUTC2CET());
        }

        #region Internal Conversions (Classes)

        /// <summary>
        /// OBJECT_ID with type N'FN' returns NULL when no scalar function of that name exists, so
        /// on a first run the drop is skipped instead of failing.
        /// </summary>
        private class DropUTC2CETFunction : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                //  UTC Seconds to CET Datetime
                return
                    new StringBuilder(
                        @"IF OBJECT_ID(N'[dbo].[UTCSecondsToCETDatetime]', N'FN') IS NOT NULL
	                            DROP FUNCTION [dbo].[UTCSecondsToCETDatetime] ;");
            }
        }
        
        private class CreateUTC2CETFunction : DbUpgrader.DbConversion
        {
            /// <summary>
            /// DATEADD from '19700101' turns the epoch seconds into a UTC datetime, and the
            /// function compares it with boundaries built per year. (31 - (5*Y/4 + 4) % 7) gives
            /// the last Sunday of March, and the +1 form gives the last Sunday of October. For Y =
            /// 2021, 5*2021/4 = 2526 under integer division, so the March day is 31 - 2530 % 7 = 28
            /// and the October day is 31 - 2527 % 7 = 31. Style 20 parses the assembled yyyy-mm-dd
            /// hh:mi:ss string. Inside the inclusive March 01:00 to October 02:00 window it adds
            /// 7200, and outside every window it adds 3600.
            /// </summary>
            protected override StringBuilder GetConversionText()
            {
                //  Seconds to CET Datetime
                return
                    new StringBuilder(
                        @"CREATE FUNCTION [dbo].[UTCSecondsToCETDatetime](@UTCSeconds INT)
                            RETURNS INT
                            AS
                            BEGIN
	                            DECLARE @CETSeconds AS INT
	                            IF DATEADD(S, @UTCSeconds, '19700101')
		                            BETWEEN
			                            CONVERT(DATETIME, CONVERT(VARCHAR(4), Year(DATEADD(S, @UTCSeconds, '19700101') )) + '-03-' + CONVERT(VARCHAR(2), (31 - (5 * Year(DATEADD(S, @UTCSeconds, '19700101') )/4 + 4) % 7)) + ' 01:00:00', 20)
		                            AND
			                            CONVERT(DATETIME, CONVERT(VARCHAR(4), Year(DATEADD(S, @UTCSeconds, '19700101') )) + '-10-' + CONVERT(VARCHAR(2), (31 - (5 * Year(DATEADD(S, @UTCSeconds, '19700101') )/4 + 1) % 7)) + ' 02:00:00', 20)
			                            SELECT @CETSeconds = @UTCSeconds + 7200
	                            ELSE
		                            IF DATEADD(S, @UTCSeconds, '19700101')
		                                BETWEEN
			                                CONVERT(DATETIME, CONVERT(VARCHAR(4), Year(DATEADD(S, @UTCSeconds, '19700101') )) + '-10-' + CONVERT(VARCHAR(2), (31 - (5 * Year(DATEADD(S, @UTCSeconds, '19700101') )/4 + 1) % 7)) + ' 02:00:00', 20)
		                                AND
			                                CONVERT(DATETIME, CONVERT(VARCHAR(4), Year(DATEADD(S, @UTCSeconds, '19700101') )) + '-10-' + CONVERT(VARCHAR(2), (31 - (5 * Year(DATEADD(S, @UTCSeconds, '19700101') )/4 + 1) % 7)) + ' 03:00:00', 20)
			                            SELECT @CETSeconds = @UTCSeconds + 3601
		                            ELSE
			                            SELECT @CETSeconds = @UTCSeconds + 3600
                            RETURN @CETSeconds
                        END");
            }
        }

        /// <summary>
        /// Rewrites the listed timestamp columns inside one explicit transaction, so a failure
        /// leaves no table partly shifted.
        /// </summary>
        private class UpdateTablesUTC2CET : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                // @min is 86400 and @max is 2147483647 - 86400 = 2147397247. Values under one day,
                // such as 0, and values near the INT limit are left unchanged, and the upper
                // margin keeps the added 7200 from overflowing INT. Each column is filtered on its
                // own, so within a row one column may shift while another stays. Nothing marks
                // rows as already converted, so running this text again shifts the same values
                // again. On any error, CATCH captures the message, severity and state, rolls back
                // while a transaction is open, and re-raises the error with those values so the
                // caller sees the failure.
                return
                    new StringBuilder(
                        @"BEGIN TRANSACTION
                    DECLARE
                       @ErMessage NVARCHAR(2048),
                       @ErSeverity INT,
                       @ErState INT,
                       @min INT,
                       @max INT
                    SET @min = 24*3600
                    SET @max = 2147483647-@min
                    BEGIN TRY
                        UPDATE TSAccountLedger SET transactionTime = dbo.UTCSecondsToCETDatetime(transactionTime) WHERE transactionTime BETWEEN @min AND @max
                        UPDATE TSAccountLedger SET transactionEndTime = dbo.UTCSecondsToCETDatetime(transactionEndTime) WHERE transactionEndTime BETWEEN @min AND @max
                        UPDATE TSAccountPeriod SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSAccountPeriod SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSAccountTransaction SET transactionTime = dbo.UTCSecondsToCETDatetime(transactionTime) WHERE [transactionTime] BETWEEN @min AND @max
                        UPDATE TSAccountTransaction SET accountDate = dbo.UTCSecondsToCETDatetime(accountDate) WHERE [accountDate] BETWEEN @min AND @max
                        UPDATE TSCostCentreRegistration SET time = dbo.UTCSecondsToCETDatetime(time) WHERE time BETWEEN @min AND @max
                        UPDATE TSPlannedIntervals SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSPlannedIntervals SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSResultingIntervals SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSResultingIntervals SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSEmployment SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSEmployment SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSEmploymentOID SET effectiveStartDate = dbo.UTCSecondsToCETDatetime(effectiveStartDate) WHERE [effectiveStartDate] BETWEEN @min AND @max
                        UPDATE TSResourceMembership SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSResourceMembership SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSEmployeeHistory SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSEmployeeHistory SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSOUAdministrationMembership SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSOUAdministrationMembership SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSOUHistory SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSOUHistory SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSRegistration SET time = dbo.UTCSecondsToCETDatetime(time) WHERE time BETWEEN @min AND @max
                        UPDATE TSAttestLedger SET transactionTime = dbo.UTCSecondsToCETDatetime(transactionTime) WHERE transactionTime BETWEEN @min AND @max
                        UPDATE TSScheduleSwap SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSScheduleSwap SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSWorkpass SET rangeEnd = dbo.UTCSecondsToCETDatetime(rangeEnd) WHERE [rangeEnd] BETWEEN @min AND @max
                        UPDATE TSWorkpass SET accountDate = dbo.UTCSecondsToCETDatetime(accountDate) WHERE [accountDate] BETWEEN @min AND @max
                        UPDATE TSNote SET dateTime = dbo.UTCSecondsToCETDatetime(dateTime) WHERE [dateTime] BETWEEN @min AND @max
                        UPDATE TSProject SET createdTime = dbo.UTCSecondsToCETDatetime(createdTime) WHERE [createdTime] BETWEEN @min AND @max
                        UPDATE TSActivity SET createdTime = dbo.UTCSecondsToCETDatetime(createdTime) WHERE [createdTime] BETWEEN @min AND @max
                        UPDATE TSActivity SET startTime = dbo.UTCSecondsToCETDatetime(startTime) WHERE [startTime] BETWEEN @min AND @max
                        UPDATE TSActivityItem SET createdTime = dbo.UTCSecondsToCETDatetime(createdTime) WHERE [createdTime] BETWEEN @min AND @max
                        UPDATE TSActivityItem SET startTime = dbo.UTCSecondsToCETDatetime(startTime) WHERE [startTime] BETWEEN @min AND @max
                        UPDATE TSActivityItem SET endTime = dbo.UTCSecondsToCETDatetime(endTime) WHERE [endTime] BETWEEN @min AND @max
                        UPDATE TSActivityResourceMembershipAssignment SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSActivityResourceMembershipAssignment SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSActivityResourceRequirement SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSActivityResourceRequirement SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSActivityResourceRequirement SET createdTime = dbo.UTCSecondsToCETDatetime(createdTime) WHERE [createdTime] BETWEEN @min AND @max
                        UPDATE TSProjectReporting SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSProjectReporting SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSPayrollTransaction SET [from] = dbo.UTCSecondsToCETDatetime([from]) WHERE [from] BETWEEN @min AND @max
                        UPDATE TSPayrollTransaction SET [to] = dbo.UTCSecondsToCETDatetime([to]) WHERE [to] BETWEEN @min AND @max
                        UPDATE TSPayrollTransaction SET payrollCreated = dbo.UTCSecondsToCETDatetime(payrollCreated) WHERE payrollCreated BETWEEN @min AND @max
                        COMMIT TRANSACTION
                    END TRY
                    BEGIN CATCH
		                BEGIN
			                SELECT
			                    @ErMessage = ERROR_MESSAGE(),
			                    @ErSeverity = ERROR_SEVERITY(),
			                    @ErState = ERROR_STATE()

			                IF @@TRANCOUNT > 0
			                    ROLLBACK TRANSACTION
 
			                RAISERROR (@ErMessage,
						                @ErSeverity,
						                @ErState )
		                END
                    END CATCH");
            }
        }

        private class BeginTransaction : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                return
                    new StringBuilder(
                        @"BEGIN TRANSACTION [Converter_1_38]
                    BEGIN TRY");
            }
        }
        
        private class EndTransaction : DbUpgrader.DbConversion
        {
            protected override StringBuilder GetConversionText()
            {
                return
                    new StringBuilder(
                        @"
                    END TRY
                    BEGIN CATCH
                      ROLLBACK TRANSACTION [Converter_1_38]
                    END CATCH  ");
            }
        }
        #endregion
    }
}
