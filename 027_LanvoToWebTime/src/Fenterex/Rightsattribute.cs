namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Permission values exchanged with the time and attendance service. The string in each
    /// XmlEnumAttribute is what goes on the wire, so a member can be renamed in C# without
    /// affecting the service as long as its attribute string stays unchanged. Editing an attribute
    /// string breaks the exchange in both directions. XmlSerializer throws
    /// InvalidOperationException when it reads an element whose text matches none of these strings,
    /// so any value the service adds must be added here before such a response can be read.
    /// </summary>
    [global::System.Serializable]
    [global::System.CodeDom.Compiler.GeneratedCode("M3.ServiceTypeGenerator", "1.0.0.0")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanvoto.se/2008/webTime", TypeName="RightsAttribute")]
    public enum RightsAttribute
    {
        
        /// <summary>
        /// Members are grouped by the object they govern, named Object_Action. The attribute string
        /// repeats the member name exactly, which keeps lookup by name and lookup by wire value
        /// consistent.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Create")]
        Account_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Delete")]
        Account_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Read")]
        Account_Read,
        
        /// <summary>
        /// The Privileged variants are separate values from the plain ones. Holding Account_Read
        /// does not by itself include Account_ReadPrivileged, or the reverse, unless the service
        /// treats them that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_ReadPrivileged")]
        Account_ReadPrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Update")]
        Account_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountBalance_Read")]
        AccountBalance_Read,
        
        /// <summary>
        /// AccountBalance has only read values here, in a plain form and a Privileged form. No
        /// create, update or delete value exists for it in this enum.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountBalance_ReadPrivileged")]
        AccountBalance_ReadPrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountTransaction_Read")]
        AccountTransaction_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountTransaction_ReadPrivileged")]
        AccountTransaction_ReadPrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Create")]
        Activity_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Delete")]
        Activity_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Read")]
        Activity_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Update")]
        Activity_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Create")]
        ActivityProgress_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Delete")]
        ActivityProgress_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Read")]
        ActivityProgress_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Update")]
        ActivityProgress_Update,
        
        /// <summary>
        /// Administration_Read sits before the Add and Remove values. Members are not sorted within
        /// a group, so position says nothing about precedence between permissions.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_Read")]
        Administration_Read,
        
        /// <summary>
        /// Adding and removing an attestant are separate values, and so are the Deputy forms.
        /// Granting one does not imply the matching removal or the deputy form.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_AddAttestant")]
        Administration_AddAttestant,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_RemoveAttestant")]
        Administration_RemoveAttestant,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_AddDeputyAttestant")]
        Administration_AddDeputyAttestant,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_RemoveDeputyAttestant")]
        Administration_RemoveDeputyAttestant,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Alert_Read")]
        Alert_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("AttendanceStatus_Read")]
        AttendanceStatus_Read,
        
        /// <summary>
        /// The Attest group splits acting, withdrawing and reading into distinct values: attest,
        /// attest as deputy, approve and self-attest. Each withdrawal has its own value, so
        /// granting an action does not grant undoing it.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_Attest")]
        Attest_Attest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_AttestAsDeputy")]
        Attest_AttestAsDeputy,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawAttest")]
        Attest_WithdrawAttest,
        
        /// <summary>
        /// The wire string "Attest_WithdrawAttestFromDepty" must stay spelled exactly as it is
        /// here. Changing the letters in the attribute would stop this value from matching what the
        /// service sends and expects.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawAttestFromDepty")]
        Attest_WithdrawAttestFromDepty,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_Approve")]
        Attest_Approve,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawApproval")]
        Attest_WithdrawApproval,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_SelfAttest")]
        Attest_SelfAttest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawSelfAttest")]
        Attest_WithdrawSelfAttest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadApproval")]
        Attest_ReadApproval,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadSelfAttest")]
        Attest_ReadSelfAttest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadAttest")]
        Attest_ReadAttest,
        
        /// <summary>
        /// Payroll has Lock and Unlock as distinct values, alongside Read. None of them is a
        /// create, update or delete.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Read")]
        Payroll_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Lock")]
        Payroll_Lock,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Unlock")]
        Payroll_Unlock,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Create")]
        CalcEngine_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Delete")]
        CalcEngine_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Read")]
        CalcEngine_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Update")]
        CalcEngine_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Create")]
        Contract_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Delete")]
        Contract_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Read")]
        Contract_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Update")]
        Contract_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentre_Create")]
        CostCentre_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentre_Delete")]
        CostCentre_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentre_Read")]
        CostCentre_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentre_Update")]
        CostCentre_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentreRegistration_Create")]
        CostCentreRegistration_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentreRegistration_Delete")]
        CostCentreRegistration_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentreRegistration_Read")]
        CostCentreRegistration_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentreRegistration_Update")]
        CostCentreRegistration_Update,
        
        /// <summary>
        /// Deviation has one read value and three create values, for entry, exit and full-day
        /// absence. No update or delete value exists for deviations in this enum.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Deviation_Read")]
        Deviation_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("DeviationEntry_Create")]
        DeviationEntry_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("DeviationExit_Create")]
        DeviationExit_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("DeviationFullDayAbsence_Create")]
        DeviationFullDayAbsence_Create,
        
        /// <summary>
        /// Employee_Delete and Employee_Delete_Permanently are separate values, so holding one does
        /// not include the other. The permanent form uses an extra underscore segment, and that
        /// segment is part of the wire string.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Create")]
        Employee_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Delete")]
        Employee_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Delete_Permanently")]
        Employee_Delete_Permanently,
        
        /// <summary>
        /// Employee reads are split per field: name, details, login, employee number,
        /// identification, signature and history. Each read value is paired with an Update value of
        /// the same suffix further down, and the two halves of a pair are granted independently.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Read")]
        Employee_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadName")]
        Employee_ReadName,
        
        /// <summary>
        /// Employee_Read is a separate value from the per-field reads. It does not include them
        /// unless the service treats it that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadDetails")]
        Employee_ReadDetails,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadLogin")]
        Employee_ReadLogin,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadEmployeeNumber")]
        Employee_ReadEmployeeNumber,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadIdentification")]
        Employee_ReadIdentification,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadSignature")]
        Employee_ReadSignature,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadHistory")]
        Employee_ReadHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateName")]
        Employee_UpdateName,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateDetails")]
        Employee_UpdateDetails,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateLogin")]
        Employee_UpdateLogin,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateEmployeeNumber")]
        Employee_UpdateEmployeeNumber,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateIdentification")]
        Employee_UpdateIdentification,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateSignature")]
        Employee_UpdateSignature,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateHistory")]
        Employee_UpdateHistory,
        
        /// <summary>
        /// EmployeeGroup adds membership changes, AddMember and RemoveMember, on top of create,
        /// read, update and delete. Changing a group's members is granted apart from updating the
        /// group itself.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Create")]
        EmployeeGroup_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Delete")]
        EmployeeGroup_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Read")]
        EmployeeGroup_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Update")]
        EmployeeGroup_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_AddMember")]
        EmployeeGroup_AddMember,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_RemoveMember")]
        EmployeeGroup_RemoveMember,
        
        /// <summary>
        /// Employment mirrors Employee: per-field Read values followed by per-field Update values.
        /// Read has no EmploymentNumber counterpart, while Update does
        /// (Employment_UpdateEmploymentNumber).
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_Create")]
        Employment_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_Delete")]
        Employment_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_Read")]
        Employment_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadContract")]
        Employment_ReadContract,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadDetails")]
        Employment_ReadDetails,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadAbsenceSchedule")]
        Employment_ReadAbsenceSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadHistory")]
        Employment_ReadHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateEmploymentNumber")]
        Employment_UpdateEmploymentNumber,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateContract")]
        Employment_UpdateContract,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateDetails")]
        Employment_UpdateDetails,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateAbsenceSchedule")]
        Employment_UpdateAbsenceSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateHistory")]
        Employment_UpdateHistory,
        
        /// <summary>
        /// ExternalIdentifier uses Add and Remove rather than Create and Delete. Those exact words
        /// are part of the wire strings.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Read")]
        ExternalIdentifier_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Add")]
        ExternalIdentifier_Add,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Remove")]
        ExternalIdentifier_Remove,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ImportSystem_Create")]
        ImportSystem_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ImportSystem_Delete")]
        ImportSystem_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ImportSystem_Read")]
        ImportSystem_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ImportSystem_Update")]
        ImportSystem_Update,
        
        /// <summary>
        /// Inquiry has Approve and Deny in addition to create, read and delete. It has no Update
        /// value.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Inquiry_Create")]
        Inquiry_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Inquiry_Read")]
        Inquiry_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Inquiry_Delete")]
        Inquiry_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Inquiry_Approve")]
        Inquiry_Approve,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Inquiry_Deny")]
        Inquiry_Deny,
        
        /// <summary>
        /// Each ManualAccountTransaction action has a plain value and a Privileged value. That
        /// gives eight members, each sent as its own string.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Create")]
        ManualAccountTransaction_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_CreatePrivileged")]
        ManualAccountTransaction_CreatePrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Delete")]
        ManualAccountTransaction_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_DeletePrivileged")]
        ManualAccountTransaction_DeletePrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Read")]
        ManualAccountTransaction_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_ReadPrivileged")]
        ManualAccountTransaction_ReadPrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Update")]
        ManualAccountTransaction_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_UpdatePrivileged")]
        ManualAccountTransaction_UpdatePrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("NamedPeriod_Create")]
        NamedPeriod_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("NamedPeriod_Delete")]
        NamedPeriod_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("NamedPeriod_Read")]
        NamedPeriod_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("NamedPeriod_Update")]
        NamedPeriod_Update,
        
        /// <summary>
        /// Organization has only a read value. Changes are granted through the OrganizationalUnit
        /// values that follow, which split updates by field: name, parent, subsidiary, cost centre,
        /// attest and history.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Organization_Read")]
        Organization_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Create")]
        OrganizationalUnit_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Delete")]
        OrganizationalUnit_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Read")]
        OrganizationalUnit_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_ReadHistory")]
        OrganizationalUnit_ReadHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateName")]
        OrganizationalUnit_UpdateName,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateParent")]
        OrganizationalUnit_UpdateParent,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateSubsidiary")]
        OrganizationalUnit_UpdateSubsidiary,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateCostCentre")]
        OrganizationalUnit_UpdateCostCentre,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateAttest")]
        OrganizationalUnit_UpdateAttest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateHistory")]
        OrganizationalUnit_UpdateHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PayrollSystem_Create")]
        PayrollSystem_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PayrollSystem_Delete")]
        PayrollSystem_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PayrollSystem_Read")]
        PayrollSystem_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PayrollSystem_Update")]
        PayrollSystem_Update,
        
        /// <summary>
        /// Permission has create, read and delete values but no update value.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Permission_Create")]
        Permission_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Permission_Delete")]
        Permission_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Permission_Read")]
        Permission_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedger_Create")]
        PersonnelLedger_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedger_Delete")]
        PersonnelLedger_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedger_Read")]
        PersonnelLedger_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedger_Update")]
        PersonnelLedger_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedgerRegistration_Create")]
        PersonnelLedgerRegistration_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedgerRegistration_Delete")]
        PersonnelLedgerRegistration_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedgerRegistration_Read")]
        PersonnelLedgerRegistration_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonnelLedgerRegistration_Update")]
        PersonnelLedgerRegistration_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Create")]
        PersonalMessage_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Read")]
        PersonalMessage_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Delete")]
        PersonalMessage_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Create")]
        PlannedSchedule_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Delete")]
        PlannedSchedule_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Read")]
        PlannedSchedule_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Update")]
        PlannedSchedule_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Project_Create")]
        Project_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Project_Delete")]
        Project_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Project_Read")]
        Project_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Project_Update")]
        Project_Update,
        
        /// <summary>
        /// ProjectReport_FullReadAccess does not follow the Object_Action naming used elsewhere.
        /// Its wire string is still exactly the member name.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ProjectReport_FullReadAccess")]
        ProjectReport_FullReadAccess,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Registration_Create")]
        Registration_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Registration_Delete")]
        Registration_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Registration_Read")]
        Registration_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Registration_Update")]
        Registration_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RegistrationReason_Create")]
        RegistrationReason_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RegistrationReason_Delete")]
        RegistrationReason_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RegistrationReason_Read")]
        RegistrationReason_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RegistrationReason_Update")]
        RegistrationReason_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Report_Read")]
        Report_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Create")]
        Resource_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Delete")]
        Resource_Delete,
        
        /// <summary>
        /// Resource_Delete and Resource_Delete_Permanently are distinct, in the same way as the
        /// Employee pair.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Delete_Permanently")]
        Resource_Delete_Permanently,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Read")]
        Resource_Read,
        
        /// <summary>
        /// "Attendence" in these Resource members is part of the wire string. It must stay exactly
        /// as written in both the read value and the update value for them to match the service.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_ReadAttendenceSchedule")]
        Resource_ReadAttendenceSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_ReadSupplementalSchedule")]
        Resource_ReadSupplementalSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_ReadHistory")]
        Resource_ReadHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_UpdateDetails")]
        Resource_UpdateDetails,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_UpdateOrganizationalUnit")]
        Resource_UpdateOrganizationalUnit,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_UpdateAttendenceSchedule")]
        Resource_UpdateAttendenceSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_UpdateSupplementalSchedule")]
        Resource_UpdateSupplementalSchedule,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_UpdateHistory")]
        Resource_UpdateHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ResultingInterval_Read")]
        ResultingInterval_Read,
        
        /// <summary>
        /// RightsGroup values govern the groups that hold these permissions. RightsGroupUsage, in
        /// the other file, defines the scope such a group applies to.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Create")]
        RightsGroup_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Delete")]
        RightsGroup_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Read")]
        RightsGroup_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Update")]
        RightsGroup_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Create")]
        SalaryPeriod_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Delete")]
        SalaryPeriod_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Read")]
        SalaryPeriod_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Update")]
        SalaryPeriod_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleInterval_Read")]
        ScheduleInterval_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleIntervalType_Create")]
        ScheduleIntervalType_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleIntervalType_Delete")]
        ScheduleIntervalType_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleIntervalType_Read")]
        ScheduleIntervalType_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleIntervalType_Update")]
        ScheduleIntervalType_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Create")]
        ScheduleSubstitution_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Delete")]
        ScheduleSubstitution_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Read")]
        ScheduleSubstitution_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Update")]
        ScheduleSubstitution_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Search_Read")]
        Search_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Setting_Read")]
        Setting_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Setting_Update")]
        Setting_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Create")]
        Subsidiary_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Delete")]
        Subsidiary_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Read")]
        Subsidiary_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Update")]
        Subsidiary_Update,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_Create")]
        Terminal_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_Delete")]
        Terminal_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_Read")]
        Terminal_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_Update")]
        Terminal_Update,
        
        /// <summary>
        /// Terminal_UpdateGlobal and Terminal_Register are separate from Terminal_Update, so each
        /// one must be granted on its own.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateGlobal")]
        Terminal_UpdateGlobal,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_Register")]
        Terminal_Register,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ToolsTab_Read")]
        ToolsTab_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("WorkdayInterval_Read")]
        WorkdayInterval_Read,
        
        /// <summary>
        /// WorkdayNote is the last group in alphabetical order. The members after it fall outside
        /// that order.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("WorkdayNote_Create")]
        WorkdayNote_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("WorkdayNote_Delete")]
        WorkdayNote_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("WorkdayNote_Read")]
        WorkdayNote_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("WorkdayNote_Update")]
        WorkdayNote_Update,
        
        /// <summary>
        /// These Terminal update values sit after WorkdayNote instead of with the other Terminal
        /// members. Moving them up into the Terminal group would renumber every member placed after
        /// their new position, including WorkdayNote, so they stay at the end.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateName")]
        Terminal_UpdateName,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateSerialNumber")]
        Terminal_UpdateSerialNumber,
        
        /// <summary>
        /// Base parameters, time zone and software each have their own update value. None is
        /// covered by Terminal_Update unless the service treats it that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateBaseParameters")]
        Terminal_UpdateBaseParameters,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateTimeZone")]
        Terminal_UpdateTimeZone,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateSoftware")]
        Terminal_UpdateSoftware,
        
        // Generic rights the editors and entity handlers name for the object they serve.
        Read,
        Create,
        View,
        Edit,
        // 036's import-system editor
        Update,
        Delete,
    }
}
