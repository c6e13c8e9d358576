using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// Read-only row describing one access right for display. Instances are created only by
    /// GetAttributes, because the property setters are private and nothing else sets them.
    /// </summary>
    public class RightsAttributeViewModel
    {
        /// <summary>
        /// Maps each right to its Swedish display text. A null value hides that right in
        /// GetAttributes, as the ActivityWorkPlan entries do. A member missing from this table is
        /// still listed, under its enum name. Keys must be unique, because a duplicate key makes
        /// the collection initializer throw ArgumentException when the type initializes, and every
        /// use of this class then fails with TypeInitializationException.
        /// </summary>
        private static Dictionary<RightsAttribute, string> nameTable = new Dictionary<RightsAttribute, string>()
        {
            { RightsAttribute.AccountAdd, "Konto - Lägg till" },
            { RightsAttribute.AccountRemove, "Konto - Ta bort" },
            { RightsAttribute.AccountRead, "Konto - Läs" },
            { RightsAttribute.AccountReadSecretInformation, "Konto - Läs sekretessbelagt" },
            { RightsAttribute.AccountUpdate, "Konto - Ändra" },
            { RightsAttribute.AccountBalanceRead, "Kontobalans - Läs" },
            { RightsAttribute.AccountBalanceReadSecretInformation, "Kontobalans - Läs sekretessbelagd" },
            { RightsAttribute.AccountTransactionRead, "Kontotransaktion - Läs" },
            { RightsAttribute.AccountTransactionReadSecretInformation, "Kontotransaktion - Läs sekretessbelagd" },
            { RightsAttribute.ActivityCreate, "Aktivitet - Skapa" },
            { RightsAttribute.ActivityRemove, "Aktivitet - Ta bort" },
            { RightsAttribute.ActivityRead, "Aktivitet - Läs" },
            { RightsAttribute.ActivityUpdate, "Aktivitet - Ändra" },
            { RightsAttribute.ActivityRegistrationCreate, "Projektregistrering - Skapa" },
            { RightsAttribute.ActivityRegistrationRemove, "Projektregistrering - Ta bort" },
            { RightsAttribute.ActivityRegistrationRead, "Projektregistrering - Läs" },
            { RightsAttribute.ActivityRegistrationUpdate, "Projektregistrering - Ändra" },
            { RightsAttribute.ActivityWorkPlanRead, null },
            { RightsAttribute.ActivityWorkPlanCreate, null },
            { RightsAttribute.ActivityWorkPlanUpdate, null },
            { RightsAttribute.ActivityWorkPlanRemove, null },
            { RightsAttribute.ActivityWorkPlanApproval, null },
            { RightsAttribute.CalculationErrorRead, "Beräkningsfel - Läs" },
            { RightsAttribute.CalculationResultOccupancyRead, "Närvarostatus - Läs" },
            { RightsAttribute.CalculationResultAttestationApprove, "Attest - Attestera" },
            { RightsAttribute.CalculationResultAttestationApproveAsSubstitute, "Attest - Attestera som ersättare" },
            { RightsAttribute.CalculationResultAttestationRemove, "Attest - Ta bort attest" },
            { RightsAttribute.CalculationResultAttestationRemoveAsSubstitute, "Attest - Ta bort attest från ersättare" },
            { RightsAttribute.CalculationResultAttestationGrant, "Attest - Godkänn" },
            { RightsAttribute.CalculationResultAttestationGrantRemove, "Attest - Ta bort godkännande" },
            { RightsAttribute.CalculationResultAttestationApproveAsSelf, "Attest - Självattest" },
            { RightsAttribute.CalculationResultAttestationApproveAsSelfRemove, "Attest - Ta bort självattest" },
            { RightsAttribute.CalculationResultAttestationGrantReadRecord, "Attest - Läs godkännande" },
            { RightsAttribute.CalculationResultAttestationApproveAsSelfReadRecord, "Attest - Läs självattest" },
            { RightsAttribute.CalculationResultAttestationReadRecord, "Attest - Läs attest" },
            { RightsAttribute.CalculationResultPayrollMarkRead, "Lön - Läs lönemarkering" },
            { RightsAttribute.CalculationResultPayrollMarkCreate, "Lön - Lönemarkera" },
            { RightsAttribute.CalculationResultPayrollMarkRemove, "Lön - Ta bort lönemarkering" },
            { RightsAttribute.ActivityCalculationModelCreate, "Projektberäkningsmodell - Lägg till" },
            { RightsAttribute.ActivityCalculationModelRemove, "Projektberäkningsmodell - Ta bort" },
            { RightsAttribute.ActivityCalculationModelRead, "Projektberäkningsmodell - Läs" },
            { RightsAttribute.ActivityCalculationModelUpdate, "Projektberäkningsmodell - Ändra" },
            { RightsAttribute.TimeAgreementAdd, "Avtal - Lägg till" },
            { RightsAttribute.TimeAgreementRemove, "Avtal - Ta bort" },
            { RightsAttribute.TimeAgreementRead, "Avtal - Läs" },
            { RightsAttribute.TimeAgreementUpdate, "Avtal - Ändra" },
            { RightsAttribute.CostAllocationAdd, "Kostnadsställe - Lägg till" },
            { RightsAttribute.CostAllocationRemove, "Kostnadsställe - Ta bort" },
            { RightsAttribute.CostAllocationRead, "Kostnadsställe - Läs" },
            { RightsAttribute.CostAllocationUpdate, "Kostnadsställe - Ändra" },
            { RightsAttribute.CostAllocationRegistrationCreate, "Kostnadsställeregistrering - Lägg till" },
            { RightsAttribute.CostAllocationRegistrationRemove, "Kostnadsställeregistrering - Ta bort" },
            { RightsAttribute.CostAllocationRegistrationRead, "Kostnadsställeregistrering - Läs" },
            { RightsAttribute.CostAllocationRegistrationUpdate, "Kostnadsställeregistrering - Ändra" },
            { RightsAttribute.DiscrepancyRead, "Avvikelse - Läs" },
            { RightsAttribute.DiscrepancyAddArrival, "Avvikelse ankomst - Lägg till" },
            { RightsAttribute.DiscrepancyAddDeparture, "Avvikelse hemgång - Lägg till" },
            { RightsAttribute.DiscrepancyAddFullAbsence, "Avvikelse hel frånvaro - Lägg till" },
            { RightsAttribute.EmployeeAdd, "Anställd - Lägg till" },
            { RightsAttribute.EmployeeRemove, "Anställd - Ta bort" },
            { RightsAttribute.EmployeeRemovePermanently, "Anställd - Ta bort permanent" },
            { RightsAttribute.EmployeeRead, "Anställd - Läs" },
            { RightsAttribute.EmployeeReadName, "Anställd - Läs namn" },
            { RightsAttribute.EmployeeReadPersonDetails, "Anställd - Läs persondetaljer" },
            { RightsAttribute.EmployeeReadUserInformation, "Anställd - Läs användaruppgifter" },
            { RightsAttribute.EmployeeReadEmploymentNumber, "Anställd - Läs anställningsnummer" },
            { RightsAttribute.EmployeeReadCardNumber, "Anställd - Läs kortnummer" },
            { RightsAttribute.EmployeeReadSignature, "Anställd - Läs signatur" },
            { RightsAttribute.EmployeeReadHistory, "Anställd - Läs historik" },
            { RightsAttribute.EmployeeUpdateName, "Anställd - Ändra namn" },
            { RightsAttribute.EmployeeUpdatePersonDetails, "Anställd - Ändra persondetaljer" },
            { RightsAttribute.EmployeeUpdateUserInformation, "Anställd - Ändra användaruppgifter" },
            { RightsAttribute.EmployeeUpdateEmploymentNumber, "Anställd - Ändra anställningsnummer" },
            { RightsAttribute.EmployeeUpdateCardNumber, "Anställd - Ändra kortnummer" },
            { RightsAttribute.EmployeeUpdateSignature, "Anställd - Ändra signatur" },
            { RightsAttribute.EmployeeUpdateHistory, "Anställd - Ändra historik" },
            { RightsAttribute.GroupCreate, "Användargrupp - Lägg till" },
            { RightsAttribute.GroupRemove, "Användargrupp - Ta bort" },
            { RightsAttribute.GroupRead, "Användargrupp - Läs" },
            { RightsAttribute.GroupUpdate, "Användargrupp - Ändra" },
            { RightsAttribute.GroupAddMember, "Användargrupp - Lägg till medlem" },
            { RightsAttribute.GroupRemoveMember, "Användargrupp - Ta bort medlem" },
            { RightsAttribute.PositionAdd, "Anställning - Lägg till" },
            { RightsAttribute.PositionRemove, "Anställning - Ta bort" },
            { RightsAttribute.PositionRead, "Anställning - Läs" },
            { RightsAttribute.PositionReadTimeAgreement, "Anställning - Läs avtal" },
            { RightsAttribute.PositionReadDetails, "Anställning - Läs detaljer" },
            { RightsAttribute.PositionReadWorkScheduleAllocation, "Anställning - Läs frånvaroschema" },
            { RightsAttribute.PositionReadHistory, "Anställning - Läs historik" },
            { RightsAttribute.PositionUpdateRoleID, "Anställning - Ändra befattningsnummer" },
            { RightsAttribute.PositionUpdateTimeAgreement, "Anställning - Ändra avtal" },
            { RightsAttribute.PositionUpdateDetails, "Anställning - Ändra detaljer" },
            { RightsAttribute.PositionUpdateWorkScheduleAllocation, "Anställning - Ändra frånvaroschema" },
            { RightsAttribute.PositionUpdateHistory, "Anställning - Ändra historik" },
            { RightsAttribute.ExternalIdentifierRead, "Extern Identifierare - Läs" },
            { RightsAttribute.ExternalIdentifierCreate, "Extern Identifierare - Lägg till" },
            { RightsAttribute.ExternalIdentifierRemove, "Extern Identifierare - Ta bort" },
            { RightsAttribute.ExternalSystemCreate, "Importsystem - Lägg till" },
            { RightsAttribute.ExternalSystemRemove, "Importsystem - Ta bort" },
            { RightsAttribute.ExternalSystemRead, "Importsystem - Läs" },
            { RightsAttribute.ExternalSystemUpdate, "Importsystem - Uppdatera" },
            { RightsAttribute.ScheduleRequestApproval, "Förfrågan - Godkänn" },
            { RightsAttribute.ScheduleRequestCreate, "Förfrågan - Lägg till" },
            { RightsAttribute.ScheduleRequestRemove, "Förfrågan - Ta bort" },
            { RightsAttribute.ScheduleRequestRejection, "Förfrågan - Neka" },
            { RightsAttribute.TermialRequestRead, "Förfrågan - Läs" },
            { RightsAttribute.ManualTransactionCreate, "Manuell Transaktion - Lägg till" },
            { RightsAttribute.ManualTransactionCreateSecretInformation, "Manuell Transaktion - Lägg till sekretessbelagd" },
            { RightsAttribute.ManualTransactionRemove, "Manuell Transaktion - Ta bort" },
            { RightsAttribute.ManualTransactionRemoveSecretInformation, "Manuell Transaktion - Ta bort sekretessbelagd" },
            { RightsAttribute.ManualTransactionRead, "Manuell Transaktion - Läs" },
            { RightsAttribute.ManualTransactionReadSecretInformation, "Manuell Transaktion - Läs sekretessbelagd" },
            { RightsAttribute.ManualTransactionUpdate, "Manuell Transaktion - Ändra" },
            { RightsAttribute.ManualTransactionUpdateSecretInformation, "Manuell Transaktion - Ändra sekretessbelagd" },
            { RightsAttribute.DateRuleCreate, "Datumregel - Lägg till" },
            { RightsAttribute.DateRuleRemove, "Datumregel - Ta bort" },
            { RightsAttribute.DateRuleRead, "Datumregel - Läs" },
            { RightsAttribute.DateRuleUpdate, "Datumregel - Ändra" },
            { RightsAttribute.OrganizationRead, "Organisation - Läs" },
            { RightsAttribute.OuCreate, "Enhet - Lägg till" },
            { RightsAttribute.OuRemove, "Enhet - Ta bort" },
            { RightsAttribute.OuRead, "Enhet - Läs" },
            { RightsAttribute.OuReadHistory, "Enhet - Läs historik" },
            { RightsAttribute.OuUpdateName, "Enhet - Ändra namn" },
            { RightsAttribute.OuUpdateParent, "Enhet - Ändra överenhet" },
            { RightsAttribute.OuUpdateCompany, "Enhet - Ändra företag" },
            { RightsAttribute.OuUpdateCostAllocation, "Enhet - Ändra kostnadsställe" },
            { RightsAttribute.OuUpdateApproverGroup, "Enhet - Ändra attest" },
            { RightsAttribute.OuUpdateHistory, "Enhet - Ändra historik" },
            { RightsAttribute.PayrollSystemCreate, "Lönesystem - Lägg till" },
            { RightsAttribute.PayrollSystemRemove, "Lönesystem - Ta bort" },
            { RightsAttribute.PayrollSystemRead, "Lönesystem - Läs" },
            { RightsAttribute.PayrollSystemUpdate, "Lönesystem - Uppdatera" },
            { RightsAttribute.PermissionCreate, "Rättighet - Lägg till" },
            { RightsAttribute.PermissionRemove, "Rättighet - Ta bort" },
            { RightsAttribute.PermissionRead, "Rättighet - Läs" },
            { RightsAttribute.PersonalMessageCreate, "Peronligt meddelande - Lägg till" },
            { RightsAttribute.PersonalMessageRemove, "Peronligt meddelande - Ta bort" },
            { RightsAttribute.PersonalMessageRead, "Peronligt meddelande - Läs" },
            { RightsAttribute.ScheduleCreate, "Schema - Lägg till" },
            { RightsAttribute.ScheduleRemove, "Schema - Ta bort" },
            { RightsAttribute.ScheduleRead, "Schema - Läs" },
            { RightsAttribute.ScheduleUpdate, "Schema - Ändra" },
            { RightsAttribute.ProjectAdd, "Projekt - Lägg till" },
            { RightsAttribute.ProjectRemove, "Projekt - Ta bort" },
            { RightsAttribute.ProjectRead, "Projekt - Läs" },
            { RightsAttribute.ProjectUpdate, "Projekt - Ändra" },
            { RightsAttribute.ProjectReportReadFull, "ProjektRapport - Läs fullständig" },
            { RightsAttribute.RegistrationCreateRealtime, "Registrering - Lägg till" },
            { RightsAttribute.RegistrationRemove, "Registrering - Ta bort" },
            { RightsAttribute.RegistrationRead, "Registrering - Läs" },
            { RightsAttribute.RegistrationUpdate, "Registrering - Ändra" },
            { RightsAttribute.RegistrationKeyAdd, "Registreringskod - Lägg till" },
            { RightsAttribute.RegistrationKeyRemove, "Registreringskod - Ta bort" },
            { RightsAttribute.RegistrationKeyRead, "Registreringskod - Läs" },
            { RightsAttribute.RegistrationKeyUpdate, "Registreringskod - Ändra" },
            { RightsAttribute.ReportRead, "Rapport - Läs" },
            { RightsAttribute.ResourceCreate, "Resurs - Lägg till" },
            { RightsAttribute.ResourceRemove, "Resurs - Ta bort" },
            { RightsAttribute.ResourceRemovePermanently, "Resurs - Ta bort permanent" },
            { RightsAttribute.ResourceRead, "Resurs - Läs" },
            { RightsAttribute.ResourceReadNormalInformation, "Resurs - Läs närvaroschema" },
            { RightsAttribute.ResourceReadSubstituteInformation, "Resurs - Läs tilläggsschema" },
            { RightsAttribute.ResourceReadHistory, "Resurs - Läs historik" },
            { RightsAttribute.ResourceUpdateDetails, "Resurs - Ändra detaljer" },
            { RightsAttribute.ResourceUpdateOrganization, "Resurs - Ändra enhet" },
            { RightsAttribute.ResourceUpdateNormalInformation, "Resurs - Ändra närvaroschema" },
            { RightsAttribute.ResourceUpdateSubstituteInformation, "Resurs - Ändra tilläggsschema" },
            { RightsAttribute.ResourceUpdateHistory, "Resurs - Ändra historik" },
            { RightsAttribute.ResultDataRead, "Beräkningsresultat - Läs" },
            { RightsAttribute.RoleCreate, "Roll - Lägg till" },
            { RightsAttribute.RoleRemove, "Roll - Ta bort" },
            { RightsAttribute.RoleRead, "Roll - Läs" },
            { RightsAttribute.RoleUpdate, "Roll - Ändra" },
            { RightsAttribute.PayrollPeriodCreate, "Löneperiod - Lägg till" },
            { RightsAttribute.PayrollPeriodRemove, "Löneperiod - Ta bort" },
            { RightsAttribute.PayrollPeriodRead, "Löneperiod - Läs" },
            { RightsAttribute.PayrollPeriodUpdate, "Löneperiod - Ändra" },
            { RightsAttribute.EffectiveScheduleRead, "Effektivt Schema - Läs" },
            { RightsAttribute.ScheduleIntervalCreate, "Schemaintervall - Lägg till" },
            { RightsAttribute.ScheduleIntervalRemove, "Schemaintervall - Ta bort" },
            { RightsAttribute.ScheduleIntervalRead, "Schemaintervall - Läs" },
            { RightsAttribute.ScheduleIntervalUpdate, "Schemaintervall - Ändra" },
            { RightsAttribute.ScheduleBreakCreate, "Schemabyte - Lägg till" },
            { RightsAttribute.ScheduleBreakRemove, "Schemabyte - Ta bort" },
            { RightsAttribute.ScheduleBreakRead, "Schemabyte - Läs" },
            { RightsAttribute.ScheduleBreakUpdate, "Schemabyte - Ändra" },
            { RightsAttribute.SearchRead, "Sökning - Läs" },
            { RightsAttribute.SystemSettingRead, "Systeminställning - Läs" },
            { RightsAttribute.SystemSettingUpdate, "Systeminställning - Ändra" },
            { RightsAttribute.TimeCodeCreate, "Företag - Lägg till" },
            { RightsAttribute.TimeCodeRemove, "Företag - Ta bort" },
            { RightsAttribute.TimeCodeRead, "Företag - Läs" },
            { RightsAttribute.TimeCodeUpdate, "Företag - Ändra" },
            { RightsAttribute.TimeDeviceCreate, "Terminal - Lägg till" },
            { RightsAttribute.TimeDeviceRemove, "Terminal - Ta bort" },
            { RightsAttribute.TimeDeviceRead, "Terminal - Läs" },
            { RightsAttribute.TimeDeviceUpdate, "Terminal - Ändra" },
            { RightsAttribute.TimeDeviceUpdateSystemSettings, "Terminal - Ändra systeminställning" },
            { RightsAttribute.TimeDeviceRegistration, "Terminal - Registrera" },
            { RightsAttribute.TimeInPayrollPeriodRead, "Arbetspass - Läs" },
            { RightsAttribute.NoteAdd, "Notering - Lägg till" },
            { RightsAttribute.NoteRemove, "Notering - Ta bort" },
            { RightsAttribute.NoteRead, "Notering - Läs" },
            { RightsAttribute.NoteUpdate, "Notering - Ändra" },
            { RightsAttribute.TimeDeviceUpdateName, "Terminal - Ändra namn" },
            { RightsAttribute.TimeDeviceUpdateSerie, "Terminal - Ändra serienummer" },
            { RightsAttribute.TimeDeviceUpdateSetting, "Terminal - Ändra basparametrar" },
            { RightsAttribute.TimeDeviceUpdateTimeZone, "Terminal - Ändra tidzon" },
            { RightsAttribute.TimeDeviceUpdateSoftware, "Terminal - Ändra mjukvara" },
        };

        /// <summary>
        /// Builds the list of rights an administrator can pick from, one view model per enum
        /// member, minus those mapped to null. The result is lazy because of yield return: the enum
        /// and the table are read again on each enumeration, and each pass creates new view model
        /// instances, so items from two passes are not reference-equal.
        /// </summary>
        public static IEnumerable<RightsAttributeViewModel> GetAttributes()
        {
            // Enum.GetValues returns the members in order of their underlying values, not in the
            // order of nameTable, so the list order follows the enum declaration. Two members that
            // share one underlying value produce two entries that box to the same value, and
            // ToString may give the same name for both.
            foreach (var attribute in System.Enum.GetValues(typeof(RightsAttribute)))
            {
                string valueName;
                // Three cases come out of this lookup. A key mapped to null means the right is
                // deliberately hidden, so it is skipped. A key with text uses that text. A missing
                // key leaves valueName null but is not skipped, so any enum member absent from
                // nameTable still appears, under its raw enum name. To hide a new member you must
                // add it with a null value; leaving it out of the table shows it.
                if (nameTable.TryGetValue((RightsAttribute)attribute, out valueName) && valueName == null)
                    continue;

                // Name and Description use the same fallback, so for a right with no table entry
                // both show the raw enum name. For AccountRead the Name is "Konto - Läs" and the
                // Description is "Rättighet för Konto - Läs.".
                yield return new RightsAttributeViewModel() { 
                    Attribute = (RightsAttribute)attribute,
                    Name = valueName ?? attribute.ToString(),
                    Description = string.Format("Rättighet för {0}.", valueName ?? attribute.ToString()) };
            }
        }

        /// <summary>
        /// Holds the enum value to use when granting the right. Name and Description are for
        /// display only.
        /// </summary>
        public RightsAttribute Attribute { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
