/*
 * Plugs the attendance rule into the component host. It publishes the rule's URIs, name, version
 * and supported contract, supplies language resources, builds IdentityRule instances from stored
 * configs and provides the configuration editor. The lifecycle calls setup, start and stop only
 * pass through to RuleControlBase.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Items.Rubberband;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.Identity
{
    public class IdentityRuleControl : RuleControlBase
    {
        public static string URI = "LanvoTo.zalnebex.se/Rules/Identity";
        /// <summary>
        /// The component URI is the base path plus /Component. The constructor extends it to
        /// .../Component/Editor for the editor, and GetConfigurationEditor adds /Configuration to
        /// that.
        /// </summary>
        public static string URIComponentControl = URI + "/Component";

        public IdentityRuleControl()
            : base(URIComponentControl)
        {
            UriEditor = URIComponentControl + "/Editor";
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // Language resource currently used by text translation to urilistitem-classes and editors.

            yield return new LanguageResource()
            {
                Language = "sv-SE",
                ResourceManger = IdentityRuleTxt.ResourceManager
            };
            // Both cultures point at the same resource manager. The base class's resources are
            // yielded after these two.
            yield return new LanguageResource()
            {
                Language = "en-GB",
                ResourceManger = IdentityRuleTxt.ResourceManager
            };
            foreach (var resource in base.GetLanguageResources())
            {
                yield return resource;
            }
        }
        public override void start()
        {
            base.start();
        }

        /// <summary>
        /// The plug in is purged.
        /// </summary>
        /// <param name="forced">If true no cleanup actions will be performed. Execution will be as fast as possible.</param>
        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        /// <summary>
        /// The version is read from this assembly at runtime, so it tracks the built assembly
        /// version.
        /// </summary>
        public override Contracts.RuleTypeIdentifier GetIdentifier()
        {
            return new Contracts.RuleTypeIdentifier()
            {
                Name = "regel för Närvaro",
                Uri = URIComponentControl,
                Version = GetType().Assembly.GetName().Version.ToString()
            };

        }

        public override Contracts.ContractTypeIdentifier[] Contracts()
        {
            return new Contracts.ContractTypeIdentifier[] {
                    new Contracts.ContractTypeIdentifier
                    {
                        Name = "Identitet",
                        Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component",
                    }
                };
        }

        public override Contracts.IRule CreateRule(Contracts.RuleConfig config)
        {
            // Each call creates a new rule with a text cache keyed by the resource manager's base
            // name. That is the same name GetConfigurationEditor sets as the editor's text domain.
            return new Identity.IdentityRule(config, GetLocalizedTextCache(IdentityRuleTxt.ResourceManager.BaseName));
        }

        protected override SimpleClientEditor GetConfigurationEditor()
        {
            IdentityRuleEditor editor = new IdentityRuleEditor();
            var ret = editor.Create(UriEditor + "/Configuration");
            ret.DefaultTextDomain = IdentityRuleTxt.ResourceManager.BaseName;
            return ret;
        }
    }
}
