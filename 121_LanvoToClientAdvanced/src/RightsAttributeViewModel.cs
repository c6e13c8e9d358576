/*
 * Turns the values of the RightsAttribute enum into display items, each holding the enum value, a
 * label and a one-sentence description. A static lookup table supplies a label in a "subject -
 * action" form for the values it lists. GetAttributes walks the enum's values, checks each one
 * against the table and yields one RightsAttributeViewModel per value it keeps. Values mapped to
 * null in the table are left out of the sequence. Values missing from the table stay in and fall
 * back to their enum member name. The table is the only shared state: it is filled once when the
 * type is initialized, and the code shown only reads it afterwards.
 */
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// One display item for one right. There is no explicit constructor, so outside code can still
    /// create an instance with new. Because every setter is private, such an instance keeps the
    /// default enum value and null strings. GetAttributes is the only code shown that fills all
    /// three properties, and it does so in one object initializer.
    /// </summary>
    public class RightsAttributeViewModel
    {
        /// <summary>
        /// GetAttributes reads each table value in one of three ways. A non-null string becomes the
        /// label. A null entry, as for the five ActivityWorkPlan keys, hides that enum value from
        /// the output. A missing key keeps the value visible under its raw member name, so a new
        /// enum member that is not added here appears untranslated rather than vanishing. The
        /// collection initializer calls Add for each pair, so listing the same key twice throws
        /// while the type initializes; every later use of the class then fails with a
        /// TypeInitializationException. The order of entries here does not affect the output order.
        /// </summary>
        private static Dictionary<RightsAttribute, string> nameTable = new Dictionary<RightsAttribute, string>()
        {
            { RightsAttribute.Account_Create, "Konto - Lägg till" },
            { RightsAttribute.Account_Delete, "Konto - Ta bort" },
            { RightsAttribute.Account_Read, "Konto - Läs" },
            { RightsAttribute.Account_ReadPrivileged, "Konto - Läs sekretessbelagt" },
            { RightsAttribute.Account_Update, "Konto - Ändra" },
            { RightsAttribute.AccountBalance_Read, "Kontobalans - Läs" },
            { RightsAttribute.AccountBalance_ReadPrivileged, "Kontobalans - Läs sekretessbelagd" },
            { RightsAttribute.AccountTransaction_Read, "Kontotransaktion - Läs" },
            { RightsAttribute.AccountTransaction_ReadPrivileged, "Kontotransaktion - Läs sekretessbelagd" },
            { RightsAttribute.Activity_Create, "Aktivitet - Skapa" },
            { RightsAttribute.Activity_Delete, "Aktivitet - Ta bort" },
            { RightsAttribute.Activity_Read, "Aktivitet - Läs" },
            { RightsAttribute.Activity_Update, "Aktivitet - Ändra" },
            { RightsAttribute.ActivityProgress_Create, "Projektregistrering - Skapa" },
            { RightsAttribute.ActivityProgress_Delete, "Projektregistrering - Ta bort" },
            { RightsAttribute.ActivityProgress_Read, "Projektregistrering - Läs" },
            { RightsAttribute.ActivityProgress_Update, "Projektregistrering - Ändra" },
            { RightsAttribute.ActivityWorkPlan_Read, null },
            { RightsAttribute.ActivityWorkPlan_Create, null },
            { RightsAttribute.ActivityWorkPlan_Update, null },
            { RightsAttribute.ActivityWorkPlan_Delete, null },
            { RightsAttribute.ActivityWorkPlan_Approve, null },
            { RightsAttribute.Alert_Read, "Beräkningsfel - Läs" },
            { RightsAttribute.AttendanceStatus_Read, "Närvarostatus - Läs" },
            { RightsAttribute.Attest_Attest, "Attest - Attestera" },
            { RightsAttribute.Attest_AttestAsDeputy, "Attest - Attestera som ersättare" },
            { RightsAttribute.Attest_WithdrawAttest, "Attest - Ta bort attest" },
            { RightsAttribute.Attest_WithdrawAttestFromDepty, "Attest - Ta bort attest från ersättare" },
            { RightsAttribute.Attest_Approve, "Attest - Godkänn" },
            { RightsAttribute.Attest_WithdrawApproval, "Attest - Ta bort godkännande" },
            { RightsAttribute.Attest_SelfAttest, "Attest - Självattest" },
            { RightsAttribute.Attest_WithdrawSelfAttest, "Attest - Ta bort självattest" },
            { RightsAttribute.Attest_ReadApproval, "Attest - Läs godkännande" },
            { RightsAttribute.Attest_ReadSelfAttest, "Attest - Läs självattest" },
            { RightsAttribute.Attest_ReadAttest, "Attest - Läs attest" },
            { RightsAttribute.Payroll_Read, "Lön - Läs lönemarkering" },
            { RightsAttribute.Payroll_Lock, "Lön - Lönemarkera" },
            { RightsAttribute.Payroll_Unlock, "Lön - Ta bort lönemarkering" },
            { RightsAttribute.CalcEngine_Create, "Projektberäkningsmodell - Lägg till" },
            { RightsAttribute.CalcEngine_Delete, "Projektberäkningsmodell - Ta bort" },
            { RightsAttribute.CalcEngine_Read, "Projektberäkningsmodell - Läs" },
            { RightsAttribute.CalcEngine_Update, "Projektberäkningsmodell - Ändra" },
            { RightsAttribute.Contract_Create, "Avtal - Lägg till" },
            { RightsAttribute.Contract_Delete, "Avtal - Ta bort" },
            { RightsAttribute.Contract_Read, "Avtal - Läs" },
            { RightsAttribute.Contract_Update, "Avtal - Ändra" },
            { RightsAttribute.CostCentre_Create, "Kostnadsställe - Lägg till" },
            { RightsAttribute.CostCentre_Delete, "Kostnadsställe - Ta bort" },
            { RightsAttribute.CostCentre_Read, "Kostnadsställe - Läs" },
            { RightsAttribute.CostCentre_Update, "Kostnadsställe - Ändra" },
            { RightsAttribute.CostCentreRegistration_Create, "Kostnadsställeregistrering - Lägg till" },
            { RightsAttribute.CostCentreRegistration_Delete, "Kostnadsställeregistrering - Ta bort" },
            { RightsAttribute.CostCentreRegistration_Read, "Kostnadsställeregistrering - Läs" },
            { RightsAttribute.CostCentreRegistration_Update, "Kostnadsställeregistrering - Ändra" },
            { RightsAttribute.Deviation_Read, "Avvikelse - Läs" },
            { RightsAttribute.DeviationEntry_Create, "Avvikelse ankomst - Lägg till" },
            { RightsAttribute.DeviationExit_Create, "Avvikelse hemgång - Lägg till" },
            { RightsAttribute.DeviationFullDayAbsence_Create, "Avvikelse hel frånvaro - Lägg till" },
            { RightsAttribute.Employee_Create, "Anställd - Lägg till" },
            { RightsAttribute.Employee_Delete, "Anställd - Ta bort" },
            { RightsAttribute.Employee_Delete_Permanently, "Anställd - Ta bort permanent" },
            { RightsAttribute.Employee_Read, "Anställd - Läs" },
            { RightsAttribute.Employee_ReadName, "Anställd - Läs namn" },
            { RightsAttribute.Employee_ReadDetails, "Anställd - Läs persondetaljer" },
            { RightsAttribute.Employee_ReadLogin, "Anställd - Läs användaruppgifter" },
            { RightsAttribute.Employee_ReadEmployeeNumber, "Anställd - Läs anställningsnummer" },
            { RightsAttribute.Employee_ReadIdentification, "Anställd - Läs kortnummer" },
            { RightsAttribute.Employee_ReadSignature, "Anställd - Läs signatur" },
            { RightsAttribute.Employee_ReadHistory, "Anställd - Läs historik" },
            { RightsAttribute.Employee_UpdateName, "Anställd - Ändra namn" },
            { RightsAttribute.Employee_UpdateDetails, "Anställd - Ändra persondetaljer" },
            { RightsAttribute.Employee_UpdateLogin, "Anställd - Ändra användaruppgifter" },
            { RightsAttribute.Employee_UpdateEmployeeNumber, "Anställd - Ändra anställningsnummer" },
            { RightsAttribute.Employee_UpdateIdentification, "Anställd - Ändra kortnummer" },
            { RightsAttribute.Employee_UpdateSignature, "Anställd - Ändra signatur" },
            { RightsAttribute.Employee_UpdateHistory, "Anställd - Ändra historik" },
            { RightsAttribute.EmployeeGroup_Create, "Användargrupp - Lägg till" },
            { RightsAttribute.EmployeeGroup_Delete, "Användargrupp - Ta bort" },
            { RightsAttribute.EmployeeGroup_Read, "Användargrupp - Läs" },
            { RightsAttribute.EmployeeGroup_Update, "Användargrupp - Ändra" },
            { RightsAttribute.EmployeeGroup_AddMember, "Användargrupp - Lägg till medlem" },
            { RightsAttribute.EmployeeGroup_RemoveMember, "Användargrupp - Ta bort medlem" },
            { RightsAttribute.Employment_Create, "Anställning - Lägg till" },
            { RightsAttribute.Employment_Delete, "Anställning - Ta bort" },
            { RightsAttribute.Employment_Read, "Anställning - Läs" },
            { RightsAttribute.Employment_ReadContract, "Anställning - Läs avtal" },
            { RightsAttribute.Employment_ReadDetails, "Anställning - Läs detaljer" },
            { RightsAttribute.Employment_ReadAbsenceSchedule, "Anställning - Läs frånvaroschema" },
            { RightsAttribute.Employment_ReadHistory, "Anställning - Läs historik" },
            { RightsAttribute.Employment_UpdateEmploymentNumber, "Anställning - Ändra befattningsnummer" },
            { RightsAttribute.Employment_UpdateContract, "Anställning - Ändra avtal" },
            { RightsAttribute.Employment_UpdateDetails, "Anställning - Ändra detaljer" },
            { RightsAttribute.Employment_UpdateAbsenceSchedule, "Anställning - Ändra frånvaroschema" },
            { RightsAttribute.Employment_UpdateHistory, "Anställning - Ändra historik" },
            { RightsAttribute.ExternalIdentifier_Read, "Extern Identifierare - Läs" },
            { RightsAttribute.ExternalIdentifier_Add, "Extern Identifierare - Lägg till" },
            { RightsAttribute.ExternalIdentifier_Remove, "Extern Identifierare - Ta bort" },
            { RightsAttribute.ImportSystem_Create, "Importsystem - Lägg till" },
            { RightsAttribute.ImportSystem_Delete, "Importsystem - Ta bort" },
            { RightsAttribute.ImportSystem_Read, "Importsystem - Läs" },
            { RightsAttribute.ImportSystem_Update, "Importsystem - Uppdatera" },
            { RightsAttribute.Inquiry_Approve, "Förfrågan - Godkänn" },
            { RightsAttribute.Inquiry_Create, "Förfrågan - Lägg till" },
            { RightsAttribute.Inquiry_Delete, "Förfrågan - Ta bort" },
            { RightsAttribute.Inquiry_Deny, "Förfrågan - Neka" },
            { RightsAttribute.Inquiry_Read, "Förfrågan - Läs" },
            { RightsAttribute.ManualAccountTransaction_Create, "Manuell Transaktion - Lägg till" },
            { RightsAttribute.ManualAccountTransaction_CreatePrivileged, "Manuell Transaktion - Lägg till sekretessbelagd" },
            { RightsAttribute.ManualAccountTransaction_Delete, "Manuell Transaktion - Ta bort" },
            { RightsAttribute.ManualAccountTransaction_DeletePrivileged, "Manuell Transaktion - Ta bort sekretessbelagd" },
            { RightsAttribute.ManualAccountTransaction_Read, "Manuell Transaktion - Läs" },
            { RightsAttribute.ManualAccountTransaction_ReadPrivileged, "Manuell Transaktion - Läs sekretessbelagd" },
            { RightsAttribute.ManualAccountTransaction_Update, "Manuell Transaktion - Ändra" },
            { RightsAttribute.ManualAccountTransaction_UpdatePrivileged, "Manuell Transaktion - Ändra sekretessbelagd" },
            { RightsAttribute.NamedPeriod_Create, "Datumregel - Lägg till" },
            { RightsAttribute.NamedPeriod_Delete, "Datumregel - Ta bort" },
            { RightsAttribute.NamedPeriod_Read, "Datumregel - Läs" },
            { RightsAttribute.NamedPeriod_Update, "Datumregel - Ändra" },
            { RightsAttribute.Organization_Read, "Organisation - Läs" },
            { RightsAttribute.OrganizationalUnit_Create, "Enhet - Lägg till" },
            { RightsAttribute.OrganizationalUnit_Delete, "Enhet - Ta bort" },
            { RightsAttribute.OrganizationalUnit_Read, "Enhet - Läs" },
            { RightsAttribute.OrganizationalUnit_ReadHistory, "Enhet - Läs historik" },
            { RightsAttribute.OrganizationalUnit_UpdateName, "Enhet - Ändra namn" },
            { RightsAttribute.OrganizationalUnit_UpdateParent, "Enhet - Ändra överenhet" },
            { RightsAttribute.OrganizationalUnit_UpdateSubsidiary, "Enhet - Ändra företag" },
            { RightsAttribute.OrganizationalUnit_UpdateCostCentre, "Enhet - Ändra kostnadsställe" },
            { RightsAttribute.OrganizationalUnit_UpdateAttest, "Enhet - Ändra attest" },
            { RightsAttribute.OrganizationalUnit_UpdateHistory, "Enhet - Ändra historik" },
            { RightsAttribute.PayrollSystem_Create, "Lönesystem - Lägg till" },
            { RightsAttribute.PayrollSystem_Delete, "Lönesystem - Ta bort" },
            { RightsAttribute.PayrollSystem_Read, "Lönesystem - Läs" },
            { RightsAttribute.PayrollSystem_Update, "Lönesystem - Uppdatera" },
            { RightsAttribute.Permission_Create, "Rättighet - Lägg till" },
            { RightsAttribute.Permission_Delete, "Rättighet - Ta bort" },
            { RightsAttribute.Permission_Read, "Rättighet - Läs" },
            { RightsAttribute.PersonalMessage_Create, "Peronligt meddelande - Lägg till" },
            { RightsAttribute.PersonalMessage_Delete, "Peronligt meddelande - Ta bort" },
            { RightsAttribute.PersonalMessage_Read, "Peronligt meddelande - Läs" },
            { RightsAttribute.PlannedSchedule_Create, "Schema - Lägg till" },
            { RightsAttribute.PlannedSchedule_Delete, "Schema - Ta bort" },
            { RightsAttribute.PlannedSchedule_Read, "Schema - Läs" },
            { RightsAttribute.PlannedSchedule_Update, "Schema - Ändra" },
            { RightsAttribute.Project_Create, "Projekt - Lägg till" },
            { RightsAttribute.Project_Delete, "Projekt - Ta bort" },
            { RightsAttribute.Project_Read, "Projekt - Läs" },
            { RightsAttribute.Project_Update, "Projekt - Ändra" },
            { RightsAttribute.ProjectReport_FullReadAccess, "ProjektRapport - Läs fullständig" },
            { RightsAttribute.Registration_Create, "Registrering - Lägg till" },
            { RightsAttribute.Registration_Delete, "Registrering - Ta bort" },
            { RightsAttribute.Registration_Read, "Registrering - Läs" },
            { RightsAttribute.Registration_Update, "Registrering - Ändra" },
            { RightsAttribute.RegistrationReason_Create, "Registreringskod - Lägg till" },
            { RightsAttribute.RegistrationReason_Delete, "Registreringskod - Ta bort" },
            { RightsAttribute.RegistrationReason_Read, "Registreringskod - Läs" },
            { RightsAttribute.RegistrationReason_Update, "Registreringskod - Ändra" },
            { RightsAttribute.Report_Read, "Rapport - Läs" },
            { RightsAttribute.Resource_Create, "Resurs - Lägg till" },
            { RightsAttribute.Resource_Delete, "Resurs - Ta bort" },
            { RightsAttribute.Resource_Delete_Permanently, "Resurs - Ta bort permanent" },
            { RightsAttribute.Resource_Read, "Resurs - Läs" },
            { RightsAttribute.Resource_ReadAttendenceSchedule, "Resurs - Läs närvaroschema" },
            { RightsAttribute.Resource_ReadSupplementalSchedule, "Resurs - Läs tilläggsschema" },
            { RightsAttribute.Resource_ReadHistory, "Resurs - Läs historik" },
            { RightsAttribute.Resource_UpdateDetails, "Resurs - Ändra detaljer" },
            { RightsAttribute.Resource_UpdateOrganizationalUnit, "Resurs - Ändra enhet" },
            { RightsAttribute.Resource_UpdateAttendenceSchedule, "Resurs - Ändra närvaroschema" },
            { RightsAttribute.Resource_UpdateSupplementalSchedule, "Resurs - Ändra tilläggsschema" },
            { RightsAttribute.Resource_UpdateHistory, "Resurs - Ändra historik" },
            { RightsAttribute.ResultingInterval_Read, "Beräkningsresultat - Läs" },
            { RightsAttribute.RightsGroup_Create, "Roll - Lägg till" },
            { RightsAttribute.RightsGroup_Delete, "Roll - Ta bort" },
            { RightsAttribute.RightsGroup_Read, "Roll - Läs" },
            { RightsAttribute.RightsGroup_Update, "Roll - Ändra" },
            { RightsAttribute.SalaryPeriod_Create, "Löneperiod - Lägg till" },
            { RightsAttribute.SalaryPeriod_Delete, "Löneperiod - Ta bort" },
            { RightsAttribute.SalaryPeriod_Read, "Löneperiod - Läs" },
            { RightsAttribute.SalaryPeriod_Update, "Löneperiod - Ändra" },
            { RightsAttribute.ScheduleInterval_Read, "Effektivt Schema - Läs" },
            { RightsAttribute.ScheduleIntervalType_Create, "Schemaintervall - Lägg till" },
            { RightsAttribute.ScheduleIntervalType_Delete, "Schemaintervall - Ta bort" },
            { RightsAttribute.ScheduleIntervalType_Read, "Schemaintervall - Läs" },
            { RightsAttribute.ScheduleIntervalType_Update, "Schemaintervall - Ändra" },
            { RightsAttribute.ScheduleSubstitution_Create, "Schemabyte - Lägg till" },
            { RightsAttribute.ScheduleSubstitution_Delete, "Schemabyte - Ta bort" },
            { RightsAttribute.ScheduleSubstitution_Read, "Schemabyte - Läs" },
            { RightsAttribute.ScheduleSubstitution_Update, "Schemabyte - Ändra" },
            { RightsAttribute.Search_Read, "Sökning - Läs" },
            { RightsAttribute.Setting_Read, "Systeminställning - Läs" },
            { RightsAttribute.Setting_Update, "Systeminställning - Ändra" },
            { RightsAttribute.Subsidiary_Create, "Företag - Lägg till" },
            { RightsAttribute.Subsidiary_Delete, "Företag - Ta bort" },
            { RightsAttribute.Subsidiary_Read, "Företag - Läs" },
            { RightsAttribute.Subsidiary_Update, "Företag - Ändra" },
            { RightsAttribute.Terminal_Create, "Terminal - Lägg till" },
            { RightsAttribute.Terminal_Delete, "Terminal - Ta bort" },
            { RightsAttribute.Terminal_Read, "Terminal - Läs" },
            { RightsAttribute.Terminal_Update, "Terminal - Ändra" },
            { RightsAttribute.Terminal_UpdateGlobal, "Terminal - Ändra systeminställning" },
            { RightsAttribute.Terminal_Register, "Terminal - Registrera" },
            { RightsAttribute.WorkdayInterval_Read, "Arbetspass - Läs" },
            { RightsAttribute.WorkdayNote_Create, "Notering - Lägg till" },
            { RightsAttribute.WorkdayNote_Delete, "Notering - Ta bort" },
            { RightsAttribute.WorkdayNote_Read, "Notering - Läs" },
            { RightsAttribute.WorkdayNote_Update, "Notering - Ändra" },
            { RightsAttribute.Terminal_UpdateName, "Terminal - Ändra namn" },
            { RightsAttribute.Terminal_UpdateSerialNumber, "Terminal - Ändra serienummer" },
            { RightsAttribute.Terminal_UpdateBaseParameters, "Terminal - Ändra basparametrar" },
            { RightsAttribute.Terminal_UpdateTimeZone, "Terminal - Ändra tidzon" },
            { RightsAttribute.Terminal_UpdateSoftware, "Terminal - Ändra mjukvara" },
        };

        /// <summary>
        /// Returns a lazy iterator. No enum value is read and no view model is built until the
        /// caller starts enumerating. Each new enumeration walks the enum again and creates fresh
        /// instances, so items from two runs are equal in content but are different objects. Output
        /// follows the order Enum.GetValues returns, which is sorted by the enum's underlying
        /// numeric value. The item count is the number of values it returns minus those mapped to
        /// null in the table.
        /// </summary>
        public static IEnumerable<RightsAttributeViewModel> GetAttributes()
        {
            // Enum.GetValues returns a non-generic Array, so var makes attribute an object holding
            // a boxed enum value. Each use below casts it back to RightsAttribute for the
            // dictionary lookup and the property. Calling ToString on the boxed value still gives
            // the member name, because the call dispatches to the enum's own override.
            foreach (var attribute in System.Enum.GetValues(typeof(RightsAttribute)))
            {
                // This variable needs no initializer, because TryGetValue always assigns its out
                // argument. On a missing key it is set to default(string), which is null. The
                // later ?? fallbacks rely on that null to switch to the member name.
                string valueName;
                // Both tests are needed. The null test alone could not tell a value hidden on
                // purpose (present with null) from one that is simply not listed (absent, so also
                // null). TryGetValue alone would skip nothing that is listed. Traces:
                // ActivityWorkPlan_Read is found with null, so it is skipped. Account_Read is
                // found with "Konto - Läs", so it is kept. A member absent from the table is not
                // found, so the condition is false and the member is kept under its own name.
                if (nameTable.TryGetValue((RightsAttribute)attribute, out valueName) && valueName == null)
                    continue;

                // Name and Description use the same fallback, so they always describe the same
                // text. Example: Account_Read gives Name "Konto - Läs" and Description "Rättighet
                // för Konto - Läs.". A member absent from the table gets its identifier as the
                // Name, and the Description is that identifier placed inside the same fixed
                // sentence. Changing the template string changes the description of every item at
                // once.
                yield return new RightsAttributeViewModel() { 
                    Attribute = (RightsAttribute)attribute,
                    Name = valueName ?? attribute.ToString(),
                    Description = string.Format("Rättighet för {0}.", valueName ?? attribute.ToString()) };
            }
        }

        /// <summary>
        /// The enum value this item represents. When built by GetAttributes, it is a value returned
        /// by Enum.GetValues that the table does not map to null.
        /// </summary>
        public RightsAttribute Attribute { get; private set; }
        /// <summary>
        /// Label for the right: the table text when present, otherwise the enum member name. For
        /// items from GetAttributes it is never null, because the ?? fallback always supplies a
        /// string.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Name placed inside a fixed sentence template. It comes from the same value as Name, so
        /// both change together whenever the table entry for that right changes.
        /// </summary>
        public string Description { get; private set; }
    }
}
