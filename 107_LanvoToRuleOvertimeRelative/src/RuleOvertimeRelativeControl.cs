/*
 * Component control that registers the relative overtime rule type: it exposes the rule's URIs,
 * sets up and starts the interval editor interface alongside the base control, lists the contract
 * components the rule applies to, and creates OvertimeRelativeRule instances from stored
 * configuration.
 */
using System;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Overtime.Relative
{
    public class RuleOvertimeRelativeControl : RuleControlBase 
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/OvertimeRelative";
        public static string URIComponentControl = URI + "/Component";

        SimpleClientEditor overtimeRuleIntervalEditor;
        SimpleClientInterface overtimeRuleIntervalInterface;

        public RuleOvertimeRelativeControl() : base(RuleOvertimeRelativeControl.URIComponentControl) {
            // Derived URIs nest below this one: the configuration editor uses /Configuration and
            // the interval editor uses /Configuration/Interval.
            UriEditor = URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier(){
            return new RuleTypeIdentifier(){Name = "regel för Relativövertid", Uri = URIComponentControl};
        }

        public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask) {
            
            OvertimeRelativeRuleIntervalEditor intervalEditor = new OvertimeRelativeRuleIntervalEditor();
            // The interval editor is created here; until setup has run, GetConfigurationEditor
            // passes null and the rule editor gets no detailed child editors.
            overtimeRuleIntervalEditor = intervalEditor.Create(UriEditor + "/Configuration/Interval");  
            
            base.setup(master, cm, logLevel, logMask);

            // The interface for the interval editor is set up after the base control and started
            // after the base in start.
            overtimeRuleIntervalInterface = new SimpleClientInterface(master, overtimeRuleIntervalEditor);
            overtimeRuleIntervalInterface.setup(master, cm, logLevel, logMask);
        }

        public override void start(){
            base.start();

            overtimeRuleIntervalInterface.start();
        }

        public override ContractTypeIdentifier[] Contracts() {
            // The rule is offered only for these three contract component URIs.
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier(){Uri= "LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                new ContractTypeIdentifier(){Uri= "LanvoTo.zalnebex.se/Contracts/Hourly/Component"},
                new ContractTypeIdentifier(){Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component"}};
        }

        public override IRule CreateRule(RuleConfig config){
            return new OvertimeRelativeRule(config);
        }
        
        protected override SimpleClientEditor GetConfigurationEditor(){
            OvertimeRelativeRuleEditor overtimeRuleEditor = new OvertimeRelativeRuleEditor();
            return overtimeRuleEditor.Create(UriEditor + "/Configuration", overtimeRuleIntervalEditor);
        }
    }
}
