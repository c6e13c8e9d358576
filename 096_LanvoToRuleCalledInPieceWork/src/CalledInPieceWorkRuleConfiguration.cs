/*
 * Plain data shapes for the rule's stored configuration: a header with a description and an array
 * of reason/account id pairs, with every id nullable. The editors address these public fields by
 * name.
 */
using System;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.CalledIn.PieceWork
{
    public class CalledInPieceWorkRuleConfiguration
    {
        public Int32? dummyId;
        public CalledInPieceWorkRuleConfigurationHeader Header;
        public CalledInPieceWorkRuleRegistrationReason[] ReasonAccounts;
    }

    public class CalledInPieceWorkRuleConfigurationHeader
    {
        public Int32? dummyId;
        public String Description;
    }


    public class CalledInPieceWorkRuleRegistrationReason
    {
        public Int32? reasonId;
        public Int32? accountId;
    }
}
