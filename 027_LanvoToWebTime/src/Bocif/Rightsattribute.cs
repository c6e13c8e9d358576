/*
 * Defines RightsAttribute, the permission enumeration that XmlSerializer reads and writes as text,
 * so each member has two identities: its int value inside the program, and on the wire its
 * XmlEnumAttribute string, or its plain name where no attribute is given. Members from
 * Account_Create through Edit have no stated number, so C# counts them from 0 by position, ending
 * at 222. Every member after them states its own value, from 223 to 450. Checked member by member,
 * every integer from 0 to 450 belongs to exactly one member, with no gap and no duplicate. The
 * enum has no FlagsAttribute, so a value stands for one right and is written as a single string,
 * never as a space-separated list.
 */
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
        
        /// <summary>
        /// Implicit numbering starts at 0 with Account_Create, so Account_Delete is 1 and
        /// Account_Read is 2. Inserting any member above this point would shift every implicit
        /// value after it by one, up to and including Edit at 222.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Delete")]
        Account_Delete,
        
        /// <summary>
        /// Account_Create holds 0, so default(RightsAttribute) equals Account_Create. A field or
        /// array element of this type that is never assigned therefore reads as Account_Create and
        /// serializes as that string.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Read")]
        Account_Read,
        
        /// <summary>
        /// The Privileged variants are separate values from the plain ones. Holding Account_Read
        /// does not by itself include Account_ReadPrivileged, or the reverse, unless the service
        /// treats them that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_ReadPrivileged")]
        Account_ReadPrivileged,
        
        /// <summary>
        /// Account_Update is 4, so the Account group runs from 0 to 4. ReadPrivileged sits between
        /// Read and Update because the group is in alphabetical order of wire string, not in
        /// create, read, update, delete order.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Account_Update")]
        Account_Update,
        
        /// <summary>
        /// AccountBalance follows Account and precedes AccountTransaction, in the order their names
        /// compare as strings. This member is 5 and its Privileged form is 6.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountBalance_Read")]
        AccountBalance_Read,
        
        /// <summary>
        /// AccountBalance has only read values here, in a plain form and a Privileged form. No
        /// create, update or delete value exists for it in this enum.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountBalance_ReadPrivileged")]
        AccountBalance_ReadPrivileged,
        
        /// <summary>
        /// AccountTransaction_Read is 7 and AccountTransaction_ReadPrivileged is 8. Like the
        /// balance group, this group has read values only.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountTransaction_Read")]
        AccountTransaction_Read,
        
        /// <summary>
        /// Values 7 and 8 are unrelated integers. Without FlagsAttribute they are not bits of one
        /// another, so a bitwise test of one against the other has no meaning for this enum.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AccountTransaction_ReadPrivileged")]
        AccountTransaction_ReadPrivileged,
        
        /// <summary>
        /// Activity starts the first complete Create, Delete, Read, Update set, taking 9 to 12. The
        /// same four-value pattern recurs for many later objects, each set on four consecutive
        /// numbers.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Create")]
        Activity_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Delete")]
        Activity_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Read")]
        Activity_Read,
        
        /// <summary>
        /// Activity_Update is 12. The Activity values are separate from ActivityProgress (13 to 16)
        /// and from the ActivityWorkPlan values near the end (446 to 450).
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Activity_Update")]
        Activity_Update,
        
        /// <summary>
        /// ActivityProgress takes 13 to 16, in the same Create, Delete, Read, Update order as
        /// Activity.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Create")]
        ActivityProgress_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Delete")]
        ActivityProgress_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityProgress_Read")]
        ActivityProgress_Read,
        
        /// <summary>
        /// ActivityProgress_Update is 16, and the Administration group begins at 17 with
        /// Administration_Read.
        /// </summary>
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
        
        /// <summary>
        /// Administration_RemoveAttestant is 19, directly after AddAttestant at 18. The deputy pair
        /// follows at 20 and 21.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_RemoveAttestant")]
        Administration_RemoveAttestant,
        
        /// <summary>
        /// Administration_AddDeputyAttestant is 20. It is a separate value from
        /// Attest_AttestAsDeputy (25), which sits in the Attest group.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_AddDeputyAttestant")]
        Administration_AddDeputyAttestant,
        
        /// <summary>
        /// Administration_RemoveDeputyAttestant is 21. Its wire string uses the letters Deputy,
        /// while value 27 uses Depty, so a text search on one form misses the other.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Administration_RemoveDeputyAttestant")]
        Administration_RemoveDeputyAttestant,
        
        /// <summary>
        /// Alert_Read is 22. It and AttendanceStatus_Read are groups with a single read value each.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Alert_Read")]
        Alert_Read,
        
        /// <summary>
        /// AttendanceStatus_Read is 23. The Attest group begins at 24 with Attest_Attest.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("AttendanceStatus_Read")]
        AttendanceStatus_Read,
        
        /// <summary>
        /// The Attest group splits acting, withdrawing and reading into distinct values: attest,
        /// attest as deputy, approve and self-attest. Each withdrawal has its own value, so
        /// granting an action does not grant undoing it.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_Attest")]
        Attest_Attest,
        
        /// <summary>
        /// Attest_AttestAsDeputy is 25. SetAttestToFulfilledDeputy (404) and
        /// RemoveAttestFulfilledDeputy (378), in the explicit block, are separate values with their
        /// own strings. Nothing in this enum links them to this one.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_AttestAsDeputy")]
        Attest_AttestAsDeputy,
        
        /// <summary>
        /// Attest_WithdrawAttest is 26. It is the withdrawal that matches Attest_Attest at 24.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawAttest")]
        Attest_WithdrawAttest,
        
        /// <summary>
        /// The wire string "Attest_WithdrawAttestFromDepty" must stay spelled exactly as it is
        /// here. Changing the letters in the attribute would stop this value from matching what the
        /// service sends and expects.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawAttestFromDepty")]
        Attest_WithdrawAttestFromDepty,
        
        /// <summary>
        /// Attest_Approve is 28 and Attest_WithdrawApproval is 29. The matching read value,
        /// Attest_ReadApproval, is further down at 32.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_Approve")]
        Attest_Approve,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawApproval")]
        Attest_WithdrawApproval,
        
        /// <summary>
        /// Attest_SelfAttest is 30, its withdrawal is 31 and its read is 33. The generic Attest
        /// member (264) and SetSelfAttest (408) are different values with different wire strings.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_SelfAttest")]
        Attest_SelfAttest,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_WithdrawSelfAttest")]
        Attest_WithdrawSelfAttest,
        
        /// <summary>
        /// The three read values take 32, 33 and 34. They come after all the action values instead
        /// of next to the action each one reads.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadApproval")]
        Attest_ReadApproval,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadSelfAttest")]
        Attest_ReadSelfAttest,
        
        /// <summary>
        /// Attest_ReadAttest is 34 and closes the Attest group. Payroll starts at 35, and
        /// CalcEngine comes only after Payroll, so group order here is not alphabetical.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Attest_ReadAttest")]
        Attest_ReadAttest,
        
        /// <summary>
        /// Payroll has Lock and Unlock as distinct values, alongside Read. None of them is a
        /// create, update or delete.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Read")]
        Payroll_Read,
        
        /// <summary>
        /// Payroll_Lock is 36 and Payroll_Unlock is 37. PayrollSystem (129 to 132), SetPayrollState
        /// (406) and UnsetPayrollState (419) are unrelated values.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Lock")]
        Payroll_Lock,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Payroll_Unlock")]
        Payroll_Unlock,
        
        /// <summary>
        /// CalcEngine takes 38 to 41, in Create, Delete, Read, Update order.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Create")]
        CalcEngine_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Delete")]
        CalcEngine_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Read")]
        CalcEngine_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("CalcEngine_Update")]
        CalcEngine_Update,
        
        /// <summary>
        /// Contract takes 42 to 45. The explicit block also has CreateContracts (280),
        /// ReadContracts (355), UpdateContracts (422) and DeleteContracts (290). A check against
        /// one form does not match the other form.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Create")]
        Contract_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Delete")]
        Contract_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Read")]
        Contract_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Contract_Update")]
        Contract_Update,
        
        /// <summary>
        /// CostCentre takes 46 to 49 and CostCentreRegistration takes 50 to 53. These names spell
        /// Centre, as do DeleteCostCentre (291) and ReadCostCentre (356), while
        /// AccessCostCentersAndAccount (229) spells Centers. Each wire string must keep its
        /// spelling exactly as written.
        /// </summary>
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
        
        /// <summary>
        /// CostCentreRegistration_Update is 53, the last of the registration set. Deviation_Read
        /// follows at 54.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("CostCentreRegistration_Update")]
        CostCentreRegistration_Update,
        
        /// <summary>
        /// Deviation has one read value and three create values, for entry, exit and full-day
        /// absence. No update or delete value exists for deviations in this enum.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Deviation_Read")]
        Deviation_Read,
        
        /// <summary>
        /// DeviationEntry_Create is 55, DeviationExit_Create is 56 and
        /// DeviationFullDayAbsence_Create is 57. CreateDeviation (281), EditDeviation (306) and
        /// DeleteDeviation (292) in the explicit block carry their own strings and numbers.
        /// </summary>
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
        
        /// <summary>
        /// Employee_Create is 58, Employee_Delete is 59 and Employee_Delete_Permanently is 60.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Delete")]
        Employee_Delete,
        
        /// <summary>
        /// This name has two underscores. Code that splits a name at the first underscore to find
        /// object and action gets Employee and Delete_Permanently. Splitting at the last underscore
        /// gives Employee_Delete and Permanently instead.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Delete_Permanently")]
        Employee_Delete_Permanently,
        
        /// <summary>
        /// Employee reads are split per field: name, details, login, employee number,
        /// identification, signature and history. Each read value is paired with an Update value of
        /// the same suffix further down, and the two halves of a pair are granted independently.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_Read")]
        Employee_Read,
        
        /// <summary>
        /// Employee_Read is 61. The per-field reads run from 62 to 68 in the order name, details,
        /// login, employee number, identification, signature and history.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadName")]
        Employee_ReadName,
        
        /// <summary>
        /// Employee_Read is a separate value from the per-field reads. It does not include them
        /// unless the service treats it that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadDetails")]
        Employee_ReadDetails,
        
        /// <summary>
        /// Each per-field update value is its read value plus 7. ReadName 62 pairs with UpdateName
        /// 69, and ReadLogin 64 pairs with UpdateLogin 71. This holds only while neither list
        /// changes length.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadLogin")]
        Employee_ReadLogin,
        
        /// <summary>
        /// Employee_ReadEmployeeNumber is 65. GetEmployeeNumber (317) and GetDetails (316) in the
        /// explicit block are separate values from 65 and 63.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadEmployeeNumber")]
        Employee_ReadEmployeeNumber,
        
        /// <summary>
        /// Employee_ReadIdentification is 66. GetIdentification (319) and
        /// ReadEmployeePersonalIdentityNumber (357) are distinct values with their own strings.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadIdentification")]
        Employee_ReadIdentification,
        
        /// <summary>
        /// Employee_ReadSignature is 67 and is paired with Employee_UpdateSignature at 74.
        /// WriteSignature (442) is a separate value.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadSignature")]
        Employee_ReadSignature,
        
        /// <summary>
        /// Employee_ReadHistory is 68. GetHistoricAttributes (318) and ShowHistory (412) are
        /// different values.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_ReadHistory")]
        Employee_ReadHistory,
        
        /// <summary>
        /// Employee_UpdateName is 69. WriteName (441) is an unrelated value with its own string.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateName")]
        Employee_UpdateName,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateDetails")]
        Employee_UpdateDetails,
        
        /// <summary>
        /// Employee_UpdateLogin is 71. WriteLogin (440) is distinct from it.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateLogin")]
        Employee_UpdateLogin,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateEmployeeNumber")]
        Employee_UpdateEmployeeNumber,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateIdentification")]
        Employee_UpdateIdentification,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateSignature")]
        Employee_UpdateSignature,
        
        /// <summary>
        /// Employee_UpdateHistory is 75 and ends the Employee group. UpdateEmployeeHistory (424) is
        /// a different value, and EmployeeGroup begins at 76.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employee_UpdateHistory")]
        Employee_UpdateHistory,
        
        /// <summary>
        /// EmployeeGroup adds membership changes, AddMember and RemoveMember, on top of create,
        /// read, update and delete. Changing a group's members is granted apart from updating the
        /// group itself.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Create")]
        EmployeeGroup_Create,
        
        /// <summary>
        /// EmployeeGroup takes 76 to 81. The first four values keep the Create, Delete, Read,
        /// Update order, and the membership pair follows at 80 and 81.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Delete")]
        EmployeeGroup_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Read")]
        EmployeeGroup_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("EmployeeGroup_Update")]
        EmployeeGroup_Update,
        
        /// <summary>
        /// EmployeeGroup_AddMember is 80. ShowEmployeGroups (409) and DeleteMembership (296) are
        /// distinct values, and nothing in this enum maps them to EmployeeGroup_Read or
        /// EmployeeGroup_RemoveMember.
        /// </summary>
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
        
        /// <summary>
        /// Employment takes 82 to 93: create is 82, delete is 83, read is 84, the four per-field
        /// reads are 85 to 88 and the five per-field updates are 89 to 93.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_Delete")]
        Employment_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_Read")]
        Employment_Read,
        
        /// <summary>
        /// Paired read and update values differ by 5. ReadContract is 85 and UpdateContract is 90,
        /// and ReadHistory is 88 and UpdateHistory is 93. UpdateEmploymentNumber at 89 has no read
        /// partner.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadContract")]
        Employment_ReadContract,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_ReadDetails")]
        Employment_ReadDetails,
        
        /// <summary>
        /// Employment_ReadAbsenceSchedule is 87. AccessEmploymentPeriodAndContracts (247) and
        /// ShowEmploymentPeriod (410) are separate from the Employment values.
        /// </summary>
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
        
        /// <summary>
        /// Employment_UpdateHistory is 93, the last Employment value. ExternalIdentifier follows at
        /// 94.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Employment_UpdateHistory")]
        Employment_UpdateHistory,
        
        /// <summary>
        /// ExternalIdentifier uses Add and Remove rather than Create and Delete. Those exact words
        /// are part of the wire strings.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Read")]
        ExternalIdentifier_Read,
        
        /// <summary>
        /// ExternalIdentifier_Read is 94, Add is 95 and Remove is 96. ExternalIdentifierCreate
        /// (312), ExternalIdentifierDelete (313) and ReadExternalIdentifier (358) have no
        /// underscore and are different strings and numbers.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Add")]
        ExternalIdentifier_Add,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifier_Remove")]
        ExternalIdentifier_Remove,
        
        /// <summary>
        /// ImportSystem takes 97 to 100. The ImportManageConfig values at 324 to 327 form a
        /// separate set.
        /// </summary>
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
        
        /// <summary>
        /// Inquiry does not use the usual order: Create is 101, Read is 102, Delete is 103, then
        /// Approve is 104 and Deny is 105.
        /// </summary>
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
        
        /// <summary>
        /// The plain and Privileged forms alternate: ManualAccountTransaction_Create is 106,
        /// CreatePrivileged is 107, and so on up to UpdatePrivileged at 113. Each Privileged value
        /// is its plain value plus 1.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_CreatePrivileged")]
        ManualAccountTransaction_CreatePrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Delete")]
        ManualAccountTransaction_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_DeletePrivileged")]
        ManualAccountTransaction_DeletePrivileged,
        
        /// <summary>
        /// ManualAccountTransaction_Read is 110. The explicit block has its own plain and
        /// Privileged pairs, such as ReadManipulatePrivilegedSalary (360) and ReadManipulateSalary
        /// (361), where the Privileged form comes first in numbering.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Read")]
        ManualAccountTransaction_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_ReadPrivileged")]
        ManualAccountTransaction_ReadPrivileged,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_Update")]
        ManualAccountTransaction_Update,
        
        /// <summary>
        /// ManualAccountTransaction_UpdatePrivileged is 113. NamedPeriod begins at 114.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ManualAccountTransaction_UpdatePrivileged")]
        ManualAccountTransaction_UpdatePrivileged,
        
        /// <summary>
        /// NamedPeriod takes 114 to 117, in Create, Delete, Read, Update order.
        /// </summary>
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
        
        /// <summary>
        /// Organization_Read is 118, and OrganizationalUnit takes 119 to 128.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Create")]
        OrganizationalUnit_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Delete")]
        OrganizationalUnit_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_Read")]
        OrganizationalUnit_Read,
        
        /// <summary>
        /// OrganizationalUnit_ReadHistory is 122 and is the group's only per-field read. The six
        /// per-field updates take 123 to 128.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_ReadHistory")]
        OrganizationalUnit_ReadHistory,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateName")]
        OrganizationalUnit_UpdateName,
        
        /// <summary>
        /// OrganizationalUnit_UpdateParent is 124. ChangeOrganizationalUnit (272),
        /// ChangeOrganizationalUnitUnit (277), CreateOrganizationalUnit (285) and
        /// RemoveOrganizationalUnit (379) carry numbers separate from 119 to 128.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateParent")]
        OrganizationalUnit_UpdateParent,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateSubsidiary")]
        OrganizationalUnit_UpdateSubsidiary,
        
        /// <summary>
        /// OrganizationalUnit_UpdateCostCentre is 126. ChangeOrganizationalUnitCostCentre (273) is
        /// a different value.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateCostCentre")]
        OrganizationalUnit_UpdateCostCentre,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateAttest")]
        OrganizationalUnit_UpdateAttest,
        
        /// <summary>
        /// OrganizationalUnit_UpdateHistory is 128 and ends the group. PayrollSystem starts at 129.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("OrganizationalUnit_UpdateHistory")]
        OrganizationalUnit_UpdateHistory,
        
        /// <summary>
        /// PayrollSystem takes 129 to 132. CreateUpdatePayrollSystem (288), ReadPayrollSystem
        /// (363), UpdatePayrollSystem (428) and DeletePayrollSystem (297) are separate values with
        /// their own strings.
        /// </summary>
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
        
        /// <summary>
        /// Permission_Create is 133, Permission_Delete is 134 and Permission_Read is 135. With no
        /// update value, PersonnelLedger starts at 136.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Permission_Delete")]
        Permission_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Permission_Read")]
        Permission_Read,
        
        /// <summary>
        /// PersonnelLedger takes 136 to 139 and PersonnelLedgerRegistration takes 140 to 143.
        /// EditPersonnelLedgerRegistration (307) and ManagePersonnelLedgerRegistration (334) are
        /// distinct from these.
        /// </summary>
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
        
        /// <summary>
        /// PersonalMessage comes after PersonnelLedgerRegistration, though it sorts before it as a
        /// string. It uses Create 144, Read 145 and Delete 146. SendPersonalMessage (397),
        /// ReadPersonalMessage (364) and DeletePersonalMessage (298) are separate values.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Create")]
        PersonalMessage_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Read")]
        PersonalMessage_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PersonalMessage_Delete")]
        PersonalMessage_Delete,
        
        /// <summary>
        /// PlannedSchedule takes 147 to 150, in Create, Delete, Read, Update order.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Create")]
        PlannedSchedule_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Delete")]
        PlannedSchedule_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Read")]
        PlannedSchedule_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("PlannedSchedule_Update")]
        PlannedSchedule_Update,
        
        /// <summary>
        /// Project takes 151 to 154. ProjectAdd, ProjectChange, ProjectRead and ProjectRemove (350
        /// to 353) are separate strings without the underscore.
        /// </summary>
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
        
        /// <summary>
        /// Registration takes 156 to 159 and RegistrationReason takes 160 to 163.
        /// RegistrationReasonGroupCreate, Edit and View (373 to 375) form a separate set.
        /// </summary>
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
        
        /// <summary>
        /// Report_Read is 164. It is distinct from ProjectReport_FullReadAccess (155), GetReportAll
        /// (320) and RightsReports (386).
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Report_Read")]
        Report_Read,
        
        /// <summary>
        /// Resource_Create is 165, Resource_Delete is 166 and Resource_Delete_Permanently is 167.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Create")]
        Resource_Create,
        
        /// <summary>
        /// DeleteResource (301) in the explicit block is a different value from Resource_Delete at
        /// 166.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Delete")]
        Resource_Delete,
        
        /// <summary>
        /// Resource_Delete and Resource_Delete_Permanently are distinct, in the same way as the
        /// Employee pair.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Delete_Permanently")]
        Resource_Delete_Permanently,
        
        /// <summary>
        /// Resource_Read is 168. VIEWRESOURCE (432) is another value. XmlSerializer matches enum
        /// strings case-sensitively, so only its exact upper-case text maps to it.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_Read")]
        Resource_Read,
        
        /// <summary>
        /// "Attendence" in these Resource members is part of the wire string. It must stay exactly
        /// as written in both the read value and the update value for them to match the service.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Resource_ReadAttendenceSchedule")]
        Resource_ReadAttendenceSchedule,
        
        /// <summary>
        /// The Resource reads run from 169 to 171 and the updates from 172 to 176. The updates also
        /// cover details and organizational unit, which have no read value here.
        /// </summary>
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
        
        /// <summary>
        /// ResultingInterval_Read is 177, a single read value. RightsGroup follows at 178.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ResultingInterval_Read")]
        ResultingInterval_Read,
        
        /// <summary>
        /// RightsGroup values govern the groups that hold these permissions. RightsGroupUsage, in
        /// the other file, defines the scope such a group applies to.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Create")]
        RightsGroup_Create,
        
        /// <summary>
        /// RightsGroup takes 178 to 181. RightsGroup_ReadWrite at 385 uses the same naming but
        /// lives in the explicit block, so it is not next to these four.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Delete")]
        RightsGroup_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Read")]
        RightsGroup_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("RightsGroup_Update")]
        RightsGroup_Update,
        
        /// <summary>
        /// SalaryPeriod takes 182 to 185. CreateSalaryPeriod (286), ListSalaryPeriod (330),
        /// UpdateSalaryPeriod (429) and DeleteSalaryPeriod (302) are separate values.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Create")]
        SalaryPeriod_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Delete")]
        SalaryPeriod_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Read")]
        SalaryPeriod_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("SalaryPeriod_Update")]
        SalaryPeriod_Update,
        
        /// <summary>
        /// ScheduleInterval_Read is 186, and ScheduleIntervalType takes 187 to 190. The
        /// ManageScheduleInterval values (335 to 338) are separate.
        /// </summary>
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
        
        /// <summary>
        /// ScheduleSubstitution takes 191 to 194. The explicit block repeats this object without
        /// the underscore, as ScheduleSubstitutionDelete, Read, Register and Update at 391 to 394.
        /// Looking up one string form never finds the other.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Create")]
        ScheduleSubstitution_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Delete")]
        ScheduleSubstitution_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Read")]
        ScheduleSubstitution_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitution_Update")]
        ScheduleSubstitution_Update,
        
        /// <summary>
        /// Search_Read is 195, a single read value.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Search_Read")]
        Search_Read,
        
        /// <summary>
        /// Setting_Read is 196 and Setting_Update is 197. ChangeSettings (279) and
        /// SerializeSettings (398) are different values.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Setting_Read")]
        Setting_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Setting_Update")]
        Setting_Update,
        
        /// <summary>
        /// Subsidiary takes 198 to 201. CreateSubsidiary (287), ReadSubsidiary (367),
        /// UpdateSubsidiary (430) and DeleteSubsidiary (303) are separate.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Create")]
        Subsidiary_Create,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Delete")]
        Subsidiary_Delete,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Read")]
        Subsidiary_Read,
        
        [global::System.Xml.Serialization.XmlEnumAttribute("Subsidiary_Update")]
        Subsidiary_Update,
        
        /// <summary>
        /// Terminal_Create through Terminal_Update take 202 to 205, UpdateGlobal is 206 and
        /// Register is 207. The later Terminal values start again at 214.
        /// </summary>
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
        
        /// <summary>
        /// ToolsTab_Read is 208 and WorkdayInterval_Read is 209. Both are single read values.
        /// </summary>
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
        
        /// <summary>
        /// WorkdayNote takes 210 to 213.
        /// </summary>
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
        
        /// <summary>
        /// Terminal_UpdateName is 214 and Terminal_UpdateSerialNumber is 215.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateSerialNumber")]
        Terminal_UpdateSerialNumber,
        
        /// <summary>
        /// Base parameters, time zone and software each have their own update value. None is
        /// covered by Terminal_Update unless the service treats it that way.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateBaseParameters")]
        Terminal_UpdateBaseParameters,
        
        /// <summary>
        /// Terminal_UpdateTimeZone is 217, between UpdateBaseParameters at 216 and UpdateSoftware
        /// at 218.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateTimeZone")]
        Terminal_UpdateTimeZone,
        
        /// <summary>
        /// Terminal_UpdateSoftware is 218. The Terminal values now span 202 to 207 and 214 to 218,
        /// so a range check from 202 to 207 misses five of them.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("Terminal_UpdateSoftware")]
        Terminal_UpdateSoftware,
        
        // Generic rights the editors and entity handlers name for the object they serve.
        Read,
        /// <summary>
        /// Read, Create, View and Edit carry no XmlEnumAttribute, so XmlSerializer uses each member
        /// name as its string. Counting on from 218, Read is 219, Create is 220, View is 221 and
        /// Edit is 222.
        /// </summary>
        Create,
        /// <summary>
        /// These generic names repeat the action words of the Object_Action members but are
        /// separate values. Create at 220 does not match Account_Create at 0 or any other
        /// Object_Create value.
        /// </summary>
        View,
        /// <summary>
        /// Enum.ToString and XmlSerializer both produce the text Edit for this member, so the name
        /// used in code and the wire string are the same even without an attribute.
        /// </summary>
        Edit,
        // Names the server business layer (038) uses.
        [System.Xml.Serialization.XmlEnumAttribute("AccesTransferToPaymentSystem")] AccesTransferToPaymentSystem = 223,
        /// <summary>
        /// This block is in ordinal string order, with values rising by one per line.
        /// AccesTransferToPaymentSystem sorts before AccessAbsence because uppercase T sorts before
        /// lowercase s. A new value placed by name would force every later value to change, while a
        /// value above the current maximum leaves them all fixed.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("AccessAbsence")] AccessAbsence = 224,
        [System.Xml.Serialization.XmlEnumAttribute("AccessAbsenceCard")] AccessAbsenceCard = 225,
        [System.Xml.Serialization.XmlEnumAttribute("AccessAbsenceFlag")] AccessAbsenceFlag = 226,
        [System.Xml.Serialization.XmlEnumAttribute("AccessAccountVisibilitySetting")] AccessAccountVisibilitySetting = 227,
        [System.Xml.Serialization.XmlEnumAttribute("AccessCleaningInheritance")] AccessCleaningInheritance = 228,
        [System.Xml.Serialization.XmlEnumAttribute("AccessCostCentersAndAccount")] AccessCostCentersAndAccount = 229,
        [System.Xml.Serialization.XmlEnumAttribute("AccessDefaultReports")] AccessDefaultReports = 230,
        [System.Xml.Serialization.XmlEnumAttribute("AccessDeviation")] AccessDeviation = 231,
        [System.Xml.Serialization.XmlEnumAttribute("AccessDeviationAttention")] AccessDeviationAttention = 232,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeAbsenceExcerpt")] AccessEmployeeAbsenceExcerpt = 233,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeAccountExcerpt")] AccessEmployeeAccountExcerpt = 234,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeGathered")] AccessEmployeeGathered = 235,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeGrant")] AccessEmployeeGrant = 236,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeLevel")] AccessEmployeeLevel = 237,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeOvertimeAbsenceCompensation")] AccessEmployeeOvertimeAbsenceCompensation = 238,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeePerson")] AccessEmployeePerson = 239,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeePlanningGrid")] AccessEmployeePlanningGrid = 240,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeProject")] AccessEmployeeProject = 241,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeSchedule")] AccessEmployeeSchedule = 242,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeShift")] AccessEmployeeShift = 243,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeValidTimePlace")] AccessEmployeeValidTimePlace = 244,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeVehicles")] AccessEmployeeVehicles = 245,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmployeeWorkTimeExcerpt")] AccessEmployeeWorkTimeExcerpt = 246,
        [System.Xml.Serialization.XmlEnumAttribute("AccessEmploymentPeriodAndContracts")] AccessEmploymentPeriodAndContracts = 247,
        [System.Xml.Serialization.XmlEnumAttribute("AccessInvestment")] AccessInvestment = 248,
        [System.Xml.Serialization.XmlEnumAttribute("AccessInvoicePeriod")] AccessInvoicePeriod = 249,
        [System.Xml.Serialization.XmlEnumAttribute("AccessLunchOrBreak")] AccessLunchOrBreak = 250,
        [System.Xml.Serialization.XmlEnumAttribute("AccessOnCall")] AccessOnCall = 251,
        [System.Xml.Serialization.XmlEnumAttribute("AccessPersonalSettings")] AccessPersonalSettings = 252,
        [System.Xml.Serialization.XmlEnumAttribute("AccessPlannedAbsence")] AccessPlannedAbsence = 253,
        [System.Xml.Serialization.XmlEnumAttribute("AccessPlannedAbsenceCard")] AccessPlannedAbsenceCard = 254,
        [System.Xml.Serialization.XmlEnumAttribute("AccessPlanningExcerpt")] AccessPlanningExcerpt = 255,
        [System.Xml.Serialization.XmlEnumAttribute("AccessPlanningGridPlacements")] AccessPlanningGridPlacements = 256,
        [System.Xml.Serialization.XmlEnumAttribute("AccessVerificable")] AccessVerificable = 257,
        [System.Xml.Serialization.XmlEnumAttribute("AccessWeekAccounting")] AccessWeekAccounting = 258,
        [System.Xml.Serialization.XmlEnumAttribute("AdminExternalRef")] AdminExternalRef = 259,
        /// <summary>
        /// AdministerTerminals is 260. It is separate from every Terminal_ value and from
        /// ShowTerminal (415).
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("AdministerTerminals")] AdministerTerminals = 260,
        [System.Xml.Serialization.XmlEnumAttribute("AdvancedRead")] AdvancedRead = 261,
        [System.Xml.Serialization.XmlEnumAttribute("AdvancedToolsProjectDelete")] AdvancedToolsProjectDelete = 262,
        [System.Xml.Serialization.XmlEnumAttribute("AssignActivityToAccount")] AssignActivityToAccount = 263,
        /// <summary>
        /// The wire string Attest matches the object part of the Attest_ values, but it is one
        /// value, 264, with no link to 24 through 34.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("Attest")] Attest = 264,
        [System.Xml.Serialization.XmlEnumAttribute("AttestAll")] AttestAll = 265,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeDateFrom")] ChangeDateFrom = 266,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeMembershipAppointment")] ChangeMembershipAppointment = 267,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeMembershipOu")] ChangeMembershipOu = 268,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeMembershipPastAppointment")] ChangeMembershipPastAppointment = 269,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeMembershipScheduleAppointment")] ChangeMembershipScheduleAppointment = 270,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeMembershipSupplementalScheduleAppointment")] ChangeMembershipSupplementalScheduleAppointment = 271,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnit")] ChangeOrganizationalUnit = 272,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnitCostCentre")] ChangeOrganizationalUnitCostCentre = 273,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnitFlags")] ChangeOrganizationalUnitFlags = 274,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnitName")] ChangeOrganizationalUnitName = 275,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnitSubsidiary")] ChangeOrganizationalUnitSubsidiary = 276,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeOrganizationalUnitUnit")] ChangeOrganizationalUnitUnit = 277,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeRegistrationReasonSettings")] ChangeRegistrationReasonSettings = 278,
        [System.Xml.Serialization.XmlEnumAttribute("ChangeSettings")] ChangeSettings = 279,
        [System.Xml.Serialization.XmlEnumAttribute("CreateContracts")] CreateContracts = 280,
        [System.Xml.Serialization.XmlEnumAttribute("CreateDeviation")] CreateDeviation = 281,
        [System.Xml.Serialization.XmlEnumAttribute("CreateExtraTerminal")] CreateExtraTerminal = 282,
        [System.Xml.Serialization.XmlEnumAttribute("CreateManipulatePrivilegedSalary")] CreateManipulatePrivilegedSalary = 283,
        [System.Xml.Serialization.XmlEnumAttribute("CreateManipulateSalary")] CreateManipulateSalary = 284,
        [System.Xml.Serialization.XmlEnumAttribute("CreateOrganizationalUnit")] CreateOrganizationalUnit = 285,
        [System.Xml.Serialization.XmlEnumAttribute("CreateSalaryPeriod")] CreateSalaryPeriod = 286,
        [System.Xml.Serialization.XmlEnumAttribute("CreateSubsidiary")] CreateSubsidiary = 287,
        [System.Xml.Serialization.XmlEnumAttribute("CreateUpdatePayrollSystem")] CreateUpdatePayrollSystem = 288,
        /// <summary>
        /// Delete is a generic action like Read, Create, View and Edit, but it has a stated value
        /// and an explicit attribute. Update (421) and Write (439) are of the same kind.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("Delete")] Delete = 289,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteContracts")] DeleteContracts = 290,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteCostCentre")] DeleteCostCentre = 291,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteDeviation")] DeleteDeviation = 292,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteExtraTerminal")] DeleteExtraTerminal = 293,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteManipulatePrivilegedSalary")] DeleteManipulatePrivilegedSalary = 294,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteManipulateSalary")] DeleteManipulateSalary = 295,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteMembership")] DeleteMembership = 296,
        [System.Xml.Serialization.XmlEnumAttribute("DeletePayrollSystem")] DeletePayrollSystem = 297,
        [System.Xml.Serialization.XmlEnumAttribute("DeletePersonalMessage")] DeletePersonalMessage = 298,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteProcessedPayroll")] DeleteProcessedPayroll = 299,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteRelations")] DeleteRelations = 300,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteResource")] DeleteResource = 301,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteSalaryPeriod")] DeleteSalaryPeriod = 302,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteSubsidiary")] DeleteSubsidiary = 303,
        [System.Xml.Serialization.XmlEnumAttribute("DeleteWork")] DeleteWork = 304,
        [System.Xml.Serialization.XmlEnumAttribute("EditContractRule")] EditContractRule = 305,
        [System.Xml.Serialization.XmlEnumAttribute("EditDeviation")] EditDeviation = 306,
        [System.Xml.Serialization.XmlEnumAttribute("EditPersonnelLedgerRegistration")] EditPersonnelLedgerRegistration = 307,
        [System.Xml.Serialization.XmlEnumAttribute("EditWork")] EditWork = 308,
        [System.Xml.Serialization.XmlEnumAttribute("EmployeeImage")] EmployeeImage = 309,
        [System.Xml.Serialization.XmlEnumAttribute("Execute")] Execute = 310,
        [System.Xml.Serialization.XmlEnumAttribute("ExternalIdAudit")] ExternalIdAudit = 311,
        [System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifierCreate")] ExternalIdentifierCreate = 312,
        [System.Xml.Serialization.XmlEnumAttribute("ExternalIdentifierDelete")] ExternalIdentifierDelete = 313,
        /// <summary>
        /// FullAccess is one value, 314. Nothing in this enum makes it include other values.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("FullAccess")] FullAccess = 314,
        /// <summary>
        /// Get, at 315, is distinct from Read (219) and from the Get-prefixed values that follow
        /// it.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("Get")] Get = 315,
        [System.Xml.Serialization.XmlEnumAttribute("GetDetails")] GetDetails = 316,
        [System.Xml.Serialization.XmlEnumAttribute("GetEmployeeNumber")] GetEmployeeNumber = 317,
        [System.Xml.Serialization.XmlEnumAttribute("GetHistoricAttributes")] GetHistoricAttributes = 318,
        [System.Xml.Serialization.XmlEnumAttribute("GetIdentification")] GetIdentification = 319,
        [System.Xml.Serialization.XmlEnumAttribute("GetReportAll")] GetReportAll = 320,
        [System.Xml.Serialization.XmlEnumAttribute("HandleCostCentre")] HandleCostCentre = 321,
        [System.Xml.Serialization.XmlEnumAttribute("HistoricOp07")] HistoricOp07 = 322,
        [System.Xml.Serialization.XmlEnumAttribute("HistoricOp08")] HistoricOp08 = 323,
        [System.Xml.Serialization.XmlEnumAttribute("ImportManageConfig")] ImportManageConfig = 324,
        [System.Xml.Serialization.XmlEnumAttribute("ImportManageConfigDelete")] ImportManageConfigDelete = 325,
        [System.Xml.Serialization.XmlEnumAttribute("ImportManageConfigRead")] ImportManageConfigRead = 326,
        [System.Xml.Serialization.XmlEnumAttribute("ImportManageConfigSave")] ImportManageConfigSave = 327,
        [System.Xml.Serialization.XmlEnumAttribute("ListEditAttribute")] ListEditAttribute = 328,
        [System.Xml.Serialization.XmlEnumAttribute("ListIndividualScheduleIntervals")] ListIndividualScheduleIntervals = 329,
        [System.Xml.Serialization.XmlEnumAttribute("ListSalaryPeriod")] ListSalaryPeriod = 330,
        [System.Xml.Serialization.XmlEnumAttribute("ManageActivity")] ManageActivity = 331,
        /// <summary>
        /// ManageEmployees is 332 and ViewEmployees is 434. Ordinal order separates them, and
        /// neither relates to the Employee_ values from 58 to 75.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("ManageEmployees")] ManageEmployees = 332,
        [System.Xml.Serialization.XmlEnumAttribute("ManagePersonnelLedgerHistory")] ManagePersonnelLedgerHistory = 333,
        [System.Xml.Serialization.XmlEnumAttribute("ManagePersonnelLedgerRegistration")] ManagePersonnelLedgerRegistration = 334,
        [System.Xml.Serialization.XmlEnumAttribute("ManageScheduleIntervalAdd")] ManageScheduleIntervalAdd = 335,
        [System.Xml.Serialization.XmlEnumAttribute("ManageScheduleIntervalEdit")] ManageScheduleIntervalEdit = 336,
        [System.Xml.Serialization.XmlEnumAttribute("ManageScheduleIntervalList")] ManageScheduleIntervalList = 337,
        [System.Xml.Serialization.XmlEnumAttribute("ManageScheduleIntervalRemove")] ManageScheduleIntervalRemove = 338,
        [System.Xml.Serialization.XmlEnumAttribute("ManageWork")] ManageWork = 339,
        [System.Xml.Serialization.XmlEnumAttribute("ModifyCostCentre")] ModifyCostCentre = 340,
        [System.Xml.Serialization.XmlEnumAttribute("OnCallCreatePersonnelLedger")] OnCallCreatePersonnelLedger = 341,
        [System.Xml.Serialization.XmlEnumAttribute("OnCallModifyPersonnelLedger")] OnCallModifyPersonnelLedger = 342,
        [System.Xml.Serialization.XmlEnumAttribute("OnCallRemovePersonnelLedger")] OnCallRemovePersonnelLedger = 343,
        [System.Xml.Serialization.XmlEnumAttribute("OnCallViewPersonnelLedger")] OnCallViewPersonnelLedger = 344,
        [System.Xml.Serialization.XmlEnumAttribute("OrganizationIntervalCreate")] OrganizationIntervalCreate = 345,
        [System.Xml.Serialization.XmlEnumAttribute("OrganizationIntervalDelete")] OrganizationIntervalDelete = 346,
        [System.Xml.Serialization.XmlEnumAttribute("OrganizationIntervalRead")] OrganizationIntervalRead = 347,
        [System.Xml.Serialization.XmlEnumAttribute("OrganizationIntervalUpdate")] OrganizationIntervalUpdate = 348,
        [System.Xml.Serialization.XmlEnumAttribute("OrganizationRights")] OrganizationRights = 349,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectAdd")] ProjectAdd = 350,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectChange")] ProjectChange = 351,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectRead")] ProjectRead = 352,
        [System.Xml.Serialization.XmlEnumAttribute("ProjectRemove")] ProjectRemove = 353,
        [System.Xml.Serialization.XmlEnumAttribute("ReadContractRule")] ReadContractRule = 354,
        [System.Xml.Serialization.XmlEnumAttribute("ReadContracts")] ReadContracts = 355,
        [System.Xml.Serialization.XmlEnumAttribute("ReadCostCentre")] ReadCostCentre = 356,
        [System.Xml.Serialization.XmlEnumAttribute("ReadEmployeePersonalIdentityNumber")] ReadEmployeePersonalIdentityNumber = 357,
        [System.Xml.Serialization.XmlEnumAttribute("ReadExternalIdentifier")] ReadExternalIdentifier = 358,
        [System.Xml.Serialization.XmlEnumAttribute("ReadForeignTerminal")] ReadForeignTerminal = 359,
        [System.Xml.Serialization.XmlEnumAttribute("ReadManipulatePrivilegedSalary")] ReadManipulatePrivilegedSalary = 360,
        [System.Xml.Serialization.XmlEnumAttribute("ReadManipulateSalary")] ReadManipulateSalary = 361,
        [System.Xml.Serialization.XmlEnumAttribute("ReadOthersValidTransactionsLocal")] ReadOthersValidTransactionsLocal = 362,
        [System.Xml.Serialization.XmlEnumAttribute("ReadPayrollSystem")] ReadPayrollSystem = 363,
        [System.Xml.Serialization.XmlEnumAttribute("ReadPersonalMessage")] ReadPersonalMessage = 364,
        /// <summary>
        /// ReadPrivilegedUnapproved is 365 and ReadUnapproved is 368. Here the Privileged form
        /// comes first, because the block is sorted by name.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("ReadPrivilegedUnapproved")] ReadPrivilegedUnapproved = 365,
        [System.Xml.Serialization.XmlEnumAttribute("ReadResourceTransactionData")] ReadResourceTransactionData = 366,
        [System.Xml.Serialization.XmlEnumAttribute("ReadSubsidiary")] ReadSubsidiary = 367,
        [System.Xml.Serialization.XmlEnumAttribute("ReadUnapproved")] ReadUnapproved = 368,
        /// <summary>
        /// ReadUpdateCreate is a single value, 369. It is not a combination of Read (219), Update
        /// (421) and Create (220), since the enum defines no combined values.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("ReadUpdateCreate")] ReadUpdateCreate = 369,
        [System.Xml.Serialization.XmlEnumAttribute("ReadWorkByResourceMembership")] ReadWorkByResourceMembership = 370,
        [System.Xml.Serialization.XmlEnumAttribute("ReadWriteTimeRightsInformation")] ReadWriteTimeRightsInformation = 371,
        [System.Xml.Serialization.XmlEnumAttribute("RegisterTime")] RegisterTime = 372,
        [System.Xml.Serialization.XmlEnumAttribute("RegistrationReasonGroupCreate")] RegistrationReasonGroupCreate = 373,
        [System.Xml.Serialization.XmlEnumAttribute("RegistrationReasonGroupEdit")] RegistrationReasonGroupEdit = 374,
        [System.Xml.Serialization.XmlEnumAttribute("RegistrationReasonGroupView")] RegistrationReasonGroupView = 375,
        [System.Xml.Serialization.XmlEnumAttribute("RemoveApprovalFulfilled")] RemoveApprovalFulfilled = 376,
        [System.Xml.Serialization.XmlEnumAttribute("RemoveAttestFulfilled")] RemoveAttestFulfilled = 377,
        [System.Xml.Serialization.XmlEnumAttribute("RemoveAttestFulfilledDeputy")] RemoveAttestFulfilledDeputy = 378,
        [System.Xml.Serialization.XmlEnumAttribute("RemoveOrganizationalUnit")] RemoveOrganizationalUnit = 379,
        [System.Xml.Serialization.XmlEnumAttribute("RemoveOwnAttestFulfilled")] RemoveOwnAttestFulfilled = 380,
        [System.Xml.Serialization.XmlEnumAttribute("RightRoleOperation")] RightRoleOperation = 381,
        [System.Xml.Serialization.XmlEnumAttribute("RightRoleRead")] RightRoleRead = 382,
        [System.Xml.Serialization.XmlEnumAttribute("RightRoleUpdate")] RightRoleUpdate = 383,
        [System.Xml.Serialization.XmlEnumAttribute("Rights")] Rights = 384,
        /// <summary>
        /// RightsGroup_ReadWrite follows the underscore naming of the implicit groups but sits here
        /// at 385. Code that takes RightsGroup values as the range 178 to 181 misses it.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("RightsGroup_ReadWrite")] RightsGroup_ReadWrite = 385,
        [System.Xml.Serialization.XmlEnumAttribute("RightsReports")] RightsReports = 386,
        /// <summary>
        /// Role_Create through Role_Update take 387 to 390, in the same Create, Delete, Read,
        /// Update order as the implicit groups but with stated values.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("Role_Create")] Role_Create = 387,
        [System.Xml.Serialization.XmlEnumAttribute("Role_Delete")] Role_Delete = 388,
        [System.Xml.Serialization.XmlEnumAttribute("Role_Read")] Role_Read = 389,
        [System.Xml.Serialization.XmlEnumAttribute("Role_Update")] Role_Update = 390,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitutionDelete")] ScheduleSubstitutionDelete = 391,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitutionRead")] ScheduleSubstitutionRead = 392,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitutionRegister")] ScheduleSubstitutionRegister = 393,
        [System.Xml.Serialization.XmlEnumAttribute("ScheduleSubstitutionUpdate")] ScheduleSubstitutionUpdate = 394,
        [System.Xml.Serialization.XmlEnumAttribute("SeeEmployee")] SeeEmployee = 395,
        [System.Xml.Serialization.XmlEnumAttribute("SeeExternalAssignment")] SeeExternalAssignment = 396,
        [System.Xml.Serialization.XmlEnumAttribute("SendPersonalMessage")] SendPersonalMessage = 397,
        [System.Xml.Serialization.XmlEnumAttribute("SerializeSettings")] SerializeSettings = 398,
        /// <summary>
        /// SetApproval is 399 and SetApprovalToFulfilled is 400. They are separate from
        /// Attest_Approve (28).
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("SetApproval")] SetApproval = 399,
        [System.Xml.Serialization.XmlEnumAttribute("SetApprovalToFulfilled")] SetApprovalToFulfilled = 400,
        [System.Xml.Serialization.XmlEnumAttribute("SetAttest")] SetAttest = 401,
        [System.Xml.Serialization.XmlEnumAttribute("SetAttestOnSubstituteOUSituation")] SetAttestOnSubstituteOUSituation = 402,
        [System.Xml.Serialization.XmlEnumAttribute("SetAttestToFulfilled")] SetAttestToFulfilled = 403,
        [System.Xml.Serialization.XmlEnumAttribute("SetAttestToFulfilledDeputy")] SetAttestToFulfilledDeputy = 404,
        [System.Xml.Serialization.XmlEnumAttribute("SetOwnAttestToFulfilled")] SetOwnAttestToFulfilled = 405,
        /// <summary>
        /// SetPayrollState is 406 and SetPayrollToProcessed is 407. The matching unset value,
        /// UnsetPayrollState, is 419.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("SetPayrollState")] SetPayrollState = 406,
        [System.Xml.Serialization.XmlEnumAttribute("SetPayrollToProcessed")] SetPayrollToProcessed = 407,
        [System.Xml.Serialization.XmlEnumAttribute("SetSelfAttest")] SetSelfAttest = 408,
        [System.Xml.Serialization.XmlEnumAttribute("ShowEmployeGroups")] ShowEmployeGroups = 409,
        [System.Xml.Serialization.XmlEnumAttribute("ShowEmploymentPeriod")] ShowEmploymentPeriod = 410,
        [System.Xml.Serialization.XmlEnumAttribute("ShowExportedIdentifiers")] ShowExportedIdentifiers = 411,
        [System.Xml.Serialization.XmlEnumAttribute("ShowHistory")] ShowHistory = 412,
        [System.Xml.Serialization.XmlEnumAttribute("ShowPerson")] ShowPerson = 413,
        [System.Xml.Serialization.XmlEnumAttribute("ShowProject")] ShowProject = 414,
        [System.Xml.Serialization.XmlEnumAttribute("ShowTerminal")] ShowTerminal = 415,
        /// <summary>
        /// Set and Unset pairs are not adjacent, because ordinal order puts all Set names before
        /// all Unset names. SetApproval 399 pairs with UnsetApproval 416, SetAttest 401 with
        /// UnsetAttest 417, and SetSelfAttest 408 with UnsetSelfAttest 420.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("UnsetApproval")] UnsetApproval = 416,
        [System.Xml.Serialization.XmlEnumAttribute("UnsetAttest")] UnsetAttest = 417,
        [System.Xml.Serialization.XmlEnumAttribute("UnsetAttestOnSubstituteOUSituation")] UnsetAttestOnSubstituteOUSituation = 418,
        [System.Xml.Serialization.XmlEnumAttribute("UnsetPayrollState")] UnsetPayrollState = 419,
        [System.Xml.Serialization.XmlEnumAttribute("UnsetSelfAttest")] UnsetSelfAttest = 420,
        [System.Xml.Serialization.XmlEnumAttribute("Update")] Update = 421,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateContracts")] UpdateContracts = 422,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateDetails")] UpdateDetails = 423,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateEmployeeHistory")] UpdateEmployeeHistory = 424,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateExtraTerminal")] UpdateExtraTerminal = 425,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateManipulatePrivilegedSalary")] UpdateManipulatePrivilegedSalary = 426,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateManipulateSalary")] UpdateManipulateSalary = 427,
        [System.Xml.Serialization.XmlEnumAttribute("UpdatePayrollSystem")] UpdatePayrollSystem = 428,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateSalaryPeriod")] UpdateSalaryPeriod = 429,
        [System.Xml.Serialization.XmlEnumAttribute("UpdateSubsidiary")] UpdateSubsidiary = 430,
        [System.Xml.Serialization.XmlEnumAttribute("UseProject")] UseProject = 431,
        [System.Xml.Serialization.XmlEnumAttribute("VIEWRESOURCE")] VIEWRESOURCE = 432,
        [System.Xml.Serialization.XmlEnumAttribute("ViewActivity")] ViewActivity = 433,
        [System.Xml.Serialization.XmlEnumAttribute("ViewEmployees")] ViewEmployees = 434,
        /// <summary>
        /// ViewIn is 435 and ViewPrivilegedIn is 436. Each is a distinct value, in the same way as
        /// the other plain and Privileged pairs.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("ViewIn")] ViewIn = 435,
        [System.Xml.Serialization.XmlEnumAttribute("ViewPrivilegedIn")] ViewPrivilegedIn = 436,
        [System.Xml.Serialization.XmlEnumAttribute("ViewRegistrationReasonSettings")] ViewRegistrationReasonSettings = 437,
        [System.Xml.Serialization.XmlEnumAttribute("ViewReportingForManage")] ViewReportingForManage = 438,
        [System.Xml.Serialization.XmlEnumAttribute("Write")] Write = 439,
        [System.Xml.Serialization.XmlEnumAttribute("WriteLogin")] WriteLogin = 440,
        [System.Xml.Serialization.XmlEnumAttribute("WriteName")] WriteName = 441,
        /// <summary>
        /// WriteSignature, at 442, ends the alphabetical block. The values from 443 to 450 below
        /// are not in name order.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("WriteSignature")] WriteSignature = 442,
        // Names the client view models (118) use.
        // Rights the advanced client (121) lists (activity work plans).
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityWorkPlan_Read")] ActivityWorkPlan_Read = 446,
        /// <summary>
        /// The ActivityWorkPlan values take 446 to 450. With Create at 447, they follow the Read,
        /// Create, Update, Delete, Approve order of their lines rather than alphabetical order.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityWorkPlan_Create")] ActivityWorkPlan_Create = 447,
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityWorkPlan_Update")] ActivityWorkPlan_Update = 448,
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityWorkPlan_Delete")] ActivityWorkPlan_Delete = 449,
        /// <summary>
        /// ActivityWorkPlan_Approve at 450 is the highest value in the enum. Every integer from 0
        /// to 450 names exactly one member, so anything sized by value needs 451 slots.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("ActivityWorkPlan_Approve")] ActivityWorkPlan_Approve = 450,
        // Rights the payroll system editors (064) name (stored by name: no aliases), numbered on within the rights mask.
        // Rights the payroll system editors (064) name (stored by name: no aliases; values go on from the last, as 038 keeps rights in bit masks indexed by value).
        [global::System.Xml.Serialization.XmlEnumAttribute("USER_PAYROLL_CONFIGURATION")] USER_PAYROLL_CONFIGURATION = 445,
        /// <summary>
        /// Here declaration order and value differ: USER_PAYROLL_CONFIGURATION is declared first
        /// but is 445, while CONFIG_SYSTEM_MANAGEMENT is 443. Enum.GetValues returns members sorted
        /// by value, so it lists 443, 444 and 445 and then the ActivityWorkPlan values from 446.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("CONFIG_SYSTEM_MANAGEMENT")] CONFIG_SYSTEM_MANAGEMENT = 443,
        /// <summary>
        /// SYSTEM_MANAGEMENT is 444. These three upper-case strings with underscores between words
        /// must arrive in exactly that case to match. Since 443 to 450 are all taken, the next free
        /// value is 451.
        /// </summary>
        [global::System.Xml.Serialization.XmlEnumAttribute("SYSTEM_MANAGEMENT")] SYSTEM_MANAGEMENT = 444,
    }
}
