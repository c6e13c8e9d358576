/*
 * Publishes the break rule as a component: it supplies the rule's name and URI, the contracts it
 * applies to, its language resources, a configuration editor that nests an interval editor, and a
 * factory for BreakRule instances. setup must run before start and before GetConfigurationEditor,
 * because only setup creates the interval editor and its client interface, which both of those
 * later use.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;

using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;

using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Break {
   public class BreakRuleControl : RuleControlBase {

      public static string URI = "LanvoTo.zalnebex.se/Rules/Break";
      /// <summary>
      /// Every editor URI is built by appending to this, e.g.
      /// ".../Rules/Break/Component/Editor/Configuration/Interval" for the interval editor.
      /// </summary>
      public static string URIComponentControl = URI + "/Component";

      private SimpleClientEditor breakRuleIntervalEditor;
      private SimpleClientInterface breakRuleIntervalInterface;

      public BreakRuleControl() : base(URIComponentControl) {
         UriEditor = URIComponentControl + "/Editor";
      }

      public override RuleTypeIdentifier GetIdentifier() {
         return new RuleTypeIdentifier { Name = "regel för Rast", Uri = URIComponentControl };
      }

      public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) {
         BreakRuleIntervalEditor breakRuleIntervalEditorBuilder = new BreakRuleIntervalEditor();
         // The interval editor is kept in a field because GetConfigurationEditor embeds this same
         // instance in the rule's configuration editor.
         breakRuleIntervalEditor = breakRuleIntervalEditorBuilder.Create(UriEditor + "/Configuration/Interval");
         base.setup(master, cm, logLevel, logMask);
         base.AddLocalizedClientInterface(breakRuleIntervalInterface = new SimpleClientInterface(master, breakRuleIntervalEditor) );
         // The interval interface gets the same master, component manager and log settings as the
         // control; start starts it after the base.
         breakRuleIntervalInterface.setup(master, cm, logLevel, logMask);
      } // public override void setup 

      protected override IEnumerable<LanguageResource> GetLanguageResources() {
         // Both languages point at the same resource manager; these entries are yielded before
         // those of the base class.
         yield return new LanguageResource {
            Language = "sv-SE",
            ResourceManger = BreakRuleTxt.ResourceManager
         };
         yield return new LanguageResource {
            Language = "en-GB",
            ResourceManger = BreakRuleTxt.ResourceManager
         };
         foreach (var resource in base.GetLanguageResources())
            yield return resource;
      }

      public override void start() {
         base.start();
         breakRuleIntervalInterface.start();
      }

      public override ContractTypeIdentifier [] Contracts() {
         return  new ContractTypeIdentifier [] { 
            new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Standard/Component" },
            new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Hourly/Component" },
            new ContractTypeIdentifier { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" }
         };
      }

      public override IRule CreateRule(RuleConfig config) {
         // Each call builds a new BreakRule with a text cache looked up by the resource manager's
         // base name.
         return new BreakRule(config, GetLocalizedTextCache(BreakRuleTxt.ResourceManager.BaseName));
      }

      protected override SimpleClientEditor GetConfigurationEditor() {
         BreakRuleEditor ruleEditorBuilder = new BreakRuleEditor();
         SimpleClientEditor editor = ruleEditorBuilder.Create(UriEditor + "/Configuration", breakRuleIntervalEditor);
         // The shared interval editor and the new editor both default to the break rule's own text
         // domain.
         breakRuleIntervalEditor.DefaultTextDomain = BreakRuleTxt.ResourceManager.BaseName;
         editor.DefaultTextDomain = BreakRuleTxt.ResourceManager.BaseName;
         return editor;
         
      } // protected override SimpleClientEditor GetConfigurationEditor 


   } // end RuleControl

} // end Break
