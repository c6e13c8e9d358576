/*
 * Registers the relative part-time overtime rule as a component. It fixes the rule's URIs and
 * identifier, supplies its language resources and the three contract type URIs it lists, and
 * builds both the rule instance and its configuration editor. The constructor hands
 * URIComponentControl to the base class and derives UriEditor from it. GetConfigurationEditor then
 * extends UriEditor further, so every URI here grows out of the static URI field.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using static Zalnebex.LanvoTo.Component.LogObject;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.PartTimeOvertime.Relative
{
    public class PartTimeOvertimeRelativeRuleControl : RuleControlBase
    {
        #region construction

        public PartTimeOvertimeRelativeRuleControl() : base(URIComponentControl)
        {
            // With the shown values, UriEditor becomes
            // "LanvoTo.zalnebex.se/Rules/PartTimeOvertimeRelative/Component/Editor".
            UriEditor = URIComponentControl + "/Editor";
        }

        /// <summary>
        /// Static initializers run in text order, so URI must stay above URIComponentControl. If
        /// the two were swapped, the concatenation would see a null URI and yield just
        /// "/Component".
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/Rules/PartTimeOvertimeRelative";
        public static string URIComponentControl = URI + "/Component";

        public override LanvoTo.Contracts.RuleTypeIdentifier GetIdentifier()
        {
            return new LanvoTo.Contracts.RuleTypeIdentifier()
                {
                    Name = "regel för relativmertid",
                    Uri = URIComponentControl,
                };
        }

        public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        /// <summary>
        /// Both culture entries point at the same resource manager. The base class's resources are
        /// yielded only after these two.
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
                yield return new LanguageResource()
                {
                    Language = "sv-SE",
                    ResourceManger = PartTimeOvertimeRelativeRuleTxt.ResourceManager,
                };

                yield return new LanguageResource()
                {
                    Language = "en-GB",
                    ResourceManger = PartTimeOvertimeRelativeRuleTxt.ResourceManager,
                };

                foreach (var lr in base.GetLanguageResources())
                    yield return lr;
        }



        public override void start()
        {
            base.start();
        }

        #endregion construction

       



        /// <summary>
        /// Builds a new array on each call, listing the standard, hourly and identity contract
        /// component URIs.
        /// </summary>
        public  override LanvoTo.Contracts.ContractTypeIdentifier[] Contracts()
        {
            LanvoTo.Contracts.ContractTypeIdentifier[] result =
                new ContractTypeIdentifier[] {
                new ContractTypeIdentifier(){Uri="LanvoTo.zalnebex.se/Contracts/Standard/Component"},
                    new ContractTypeIdentifier(){Uri="LanvoTo.zalnebex.se/Contracts/Hourly/Component"},
                    new ContractTypeIdentifier(){Uri="LanvoTo.zalnebex.se/Contracts/Identity/Component"},
                };




            return result;


        }

        /// <summary>
        /// Each call makes a new rule from the given config. Its localized text cache is keyed by
        /// the same resource BaseName that GetConfigurationEditor sets as DefaultTextDomain.
        /// </summary>
        public override IRule CreateRule(RuleConfig config)
        {
            var ruleTimeAddition = new PartTimeOvertimeRelativeRule(config, GetLocalizedTextCache(PartTimeOvertimeRelativeRuleTxt.ResourceManager.BaseName));
            return ruleTimeAddition;
        }


        protected override  LanvoTo.Items.Rubberband.SimpleClientEditor GetConfigurationEditor()
        {
            
            var editor = new PartTimeOvertimeRelativeRuleEditor();
            // Appending "/Configuration" gives
            // "LanvoTo.zalnebex.se/Rules/PartTimeOvertimeRelative/Component/Editor/Configuration"
            // as the editor's component URI.
            SimpleClientEditor scEditor = editor.Create(UriEditor + "/Configuration");
            scEditor.DefaultTextDomain= PartTimeOvertimeRelativeRuleTxt.ResourceManager.BaseName;
            return scEditor;
        }

        



    }
}
