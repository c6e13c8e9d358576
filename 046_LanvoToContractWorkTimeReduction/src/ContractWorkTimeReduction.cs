/*
 * Describes and registers the work-time-reduction contract type as a component. Its URI identifies
 * the component, and GetIdentifier hands out that URI together with a display name. The
 * description overrides build the editable layout of the parameter register item named by ItemUri.
 * The lifecycle calls setup, start and stop only pass through to the base class.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.ItemDescriptor;


namespace LanvoTo.Contract.WorkTimeReduction
{
    public class ContractWorkTimeReduction : RegisterDescription, IComponentControl, IContractControl
    {
        public static string URI
           = @"LanvoTo.zalnebex.se/Contracts/WorkTimeReduction";

        /// <summary>
        /// The component URI is the contract URI plus "/Component". It is passed to the base
        /// constructor, returned by GetIdentifier and compared against in the register item's
        /// GetItems, so changing it changes which requests that item answers.
        /// </summary>
        public static string URIComponentControl
          = URI + "/Component";

        public ContractWorkTimeReduction()
            : base(URIComponentControl)
        {
        }

        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        /// <summary>
        /// The identifier carries the component URI, not the plain contract URI, so callers
        /// matching on it see the same value the register item checks.
        /// </summary>
        public ContractTypeIdentifier GetIdentifier()
        {
            ContractTypeIdentifier cti = new ContractTypeIdentifier();
            cti.Name = "Kontrakt - Arbetstids förkortning";
            cti.Uri = URIComponentControl;
            return cti;
        }

        public IContract CreateContract(ContractConfig config)
        {
            return null;
        }

        /// <summary>
        /// Names the register item this description applies to, by that item's URI.
        /// </summary>
        protected override string ItemUri
        {
            get { return ContractWorkTimeReductionParametersRegisterItem.URI; }
        }

        /// <summary>
        /// Builds one expanded, unnamed group whose four field keys match the keys that the
        /// register item's GetItems puts into each item. These keys must stay in step with that
        /// class, or fields will not line up with item values.
        /// </summary>
        protected override void CreateGroupDescriptors(List<PRITANEX.Shared.Items.ValueGroupDescription> list)
        {
            ValueGroupDescription valueGroupDesc = new ValueGroupDescription();
            valueGroupDesc.Collapsed = false;
            valueGroupDesc.GroupName = "";
            valueGroupDesc.ToolTip = "";
            valueGroupDesc.DescrList.Add(new IdentValueDescription("PrimaryKey", "toolTip", "label", false, true));
            valueGroupDesc.DescrList.Add(new StringValueDescription("Parameter-UriConfig", "toolTip", "Parameter-UriConfig", false, false, "", 4000, 0));
            valueGroupDesc.DescrList.Add(new StringValueDescription("Config", "toolTip", "Config", false, false, "", 4000, 0));
            valueGroupDesc.DescrList.Add(new StringValueDescription("Parameter-Config", "toolTip", "Parameter-Config", false, false, "", 4000, 0));
            list.Add(valueGroupDesc);
        }

        protected override void SetDescriptionCaption(PRITANEX.Shared.Items.ItemDescription itemDescription)
        {
            itemDescription.ToolTip = "";
            itemDescription.Caption = "Parameters";
        }

        protected override void SetDescriptionName()
        {
            descr.DescriptionName = new StringValueDescription("name", string.Empty, string.Empty, false, false, string.Empty, 0, 0);
        }

        protected override void FillInlineList(List<ReferenceValueDescription> list)
        {
        }

    }
}
