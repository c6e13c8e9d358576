/*
 * Registers the automatic registration rule with the component framework: its identifier, the
 * contracts it applies to, its language resources and its configuration editor. `CreateRule` turns
 * a stored config into an `AutomaticRegistrationRule` together with a localized text cache.
 * `GetConfigurationEditor` builds the form through `RuleEditor`.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Automatic.Registration
{
    public class RuleControl : RuleControlBase
    {
        #region Specific

        public static string URI = "LanvoTo.zalnebex.se/Rules/Automatic.Registration";
        public static string URIComponentControl = URI + "/Component";

        public RuleControl()
            : base(URIComponentControl)
        {
            // `UriEditor` is static on `RuleControlBase`, so every construction overwrites the
            // value shared by all controls; `GetConfigurationEditor` later reads it.
            RuleControlBase.UriEditor = RuleControl.URIComponentControl + "/Editor";
        }

        public override RuleTypeIdentifier GetIdentifier()
        {
            return new RuleTypeIdentifier { Name = "regel för Automatisk registrering", Uri = URIComponentControl };
        }

        public override ContractTypeIdentifier[] Contracts()
        {
            // The rule is offered for these four contract component URIs.
            return new ContractTypeIdentifier[] {
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" },
				new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component" },
                new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" }
            };
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Both languages use the same resource manager. The base class resources are yielded
            // after this rule's own entries.
            yield return new LanguageResource { Language = "sv-SE", ResourceManger = AutomaticRegistrationRuleTxt.ResourceManager };
            yield return new LanguageResource { Language = "en-GB", ResourceManger = AutomaticRegistrationRuleTxt.ResourceManager };
            foreach (LanguageResource item in base.GetLanguageResources())
            {
                yield return item;
            }
        }

        public override IRule CreateRule(RuleConfig config)
        {
            // The text cache is keyed by the resource manager's base name, the same text domain
            // the editor sets.
            return new AutomaticRegistrationRule(config, GetLocalizedTextCache(AutomaticRegistrationRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            RuleEditor ed = new RuleEditor();
            SimpleClientEditor scec = ed.Create(RuleControlBase.UriEditor + "/Configuration");
            scec.DefaultTextDomain = AutomaticRegistrationRuleTxt.ResourceManager.BaseName;
            return scec;
        }
        protected override bool IsRuleConfigurationNeeded()
        {
            // Returning false marks that this rule does not require a configuration to be entered.
            return false;
        }
        #endregion
    }


}
