/*
 * Registers the called-in rule with the component framework. It publishes the rule's identity and
 * URIs, builds configuration editors for its three lists, supplies localized texts, and creates
 * CalledInRule instances from stored configurations. setup creates the sub-editors and their
 * client interfaces. GetConfigurationEditor later nests those same sub-editors in the main
 * configuration editor, so it relies on setup having run first.
 */
using System;
using System.Collections.Generic;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;

namespace LanvoTo.Rule.CalledIn
{
  /// <summary>
  /// Hanterar på vilket sätt instämplad tid ska hanteras
  /// </summary>
  public class CalledInRuleControl : RuleControlBase
  {
    public static string URI = "LanvoTo.zalnebex.se/Rules/CalledIn";
    public static string URIComponentControl = URI + "/Component";

    #region Constructor

    /// <summary>
    /// The editor URI is derived from the component URI, and the sub-editor URIs in setup are in
    /// turn built from it.
    /// </summary>
    public CalledInRuleControl() : base(URIComponentControl)
    {
      UriEditor = URIComponentControl + "/Editor";
    }

    #endregion

    #region Meta data

    public override RuleTypeIdentifier GetIdentifier()
    {
      return new RuleTypeIdentifier() { Name = "regel för inställelse", Uri = URIComponentControl };
    }
    #endregion


    #region Interface

    private SimpleClientEditor calledInRuleReasonListEditor;
    private SimpleClientInterface calledInRuleReasonListInterface;

    private SimpleClientEditor calledInRuleMapEditor;
    private SimpleClientInterface calledInRuleMapInterface;

    private SimpleClientEditor calledInUnitCompensationRuleMapEditor;
    private SimpleClientInterface calledInCompensationRuleMapInterface;

    public override void setup(IMaster master, IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
    {
      // The three list editors are created before base.setup, each at its own path under the
      // editor URI.
      var crr = new CalledInRuleReasonListEditor();
      this.calledInRuleReasonListEditor = crr.Create(UriEditor + "/Configuration/ReasonList");
      var map = new CalledInRuleMapEditor();
      this.calledInRuleMapEditor = map.Create(UriEditor + "/Configuration/Map");
      var reaCom = new CalledInRuleUnitCompensationMapEditor();
      this.calledInUnitCompensationRuleMapEditor = reaCom.Create(UriEditor + "/Configuration/UnitCompensationMap");

      base.setup(master, cm, logLevel, logMask);
      // Each editor is wrapped in a client interface, registered for localization, and then set up
      // with the same master, manager and log settings.
      base.AddLocalizedClientInterface(this.calledInRuleReasonListInterface = new SimpleClientInterface(master, this.calledInRuleReasonListEditor));
      this.calledInRuleReasonListInterface.setup(master, cm, logLevel, logMask);
      base.AddLocalizedClientInterface(this.calledInRuleMapInterface = new SimpleClientInterface(master, this.calledInRuleMapEditor));
      this.calledInRuleMapInterface.setup(master, cm, logLevel, logMask);
      base.AddLocalizedClientInterface(this.calledInCompensationRuleMapInterface = new SimpleClientInterface(master, this.calledInUnitCompensationRuleMapEditor));
      this.calledInCompensationRuleMapInterface.setup(master, cm, logLevel, logMask);
    }

    /// <summary>
    /// Both languages are served from the same resource manager, and the base class resources
    /// follow after these two.
    /// </summary>
    protected override IEnumerable<LanguageResource> GetLanguageResources()
    {
      yield return new LanguageResource() { Language = "sv-SE", ResourceManger = CalledInRuleTxt.ResourceManager };
      yield return new LanguageResource() { Language = "en-GB", ResourceManger = CalledInRuleTxt.ResourceManager };
      foreach (var item in base.GetLanguageResources()) { yield return item; }
    }


    #endregion
    #region External interface

    /// <summary>
    /// Lists the four contract component URIs this rule is offered for.
    /// </summary>
    public override ContractTypeIdentifier[] Contracts()
    {
      return new ContractTypeIdentifier[]
      {
        new ContractTypeIdentifier(){
          Uri="LanvoTo.zalnebex.se/Contracts/Standard/Component"},

        new ContractTypeIdentifier(){
          Uri="LanvoTo.zalnebex.se/Contracts/Identity/Component"},

        new ContractTypeIdentifier(){
          Uri="LanvoTo.zalnebex.se/Contracts/WorkTimeReduction/Component"},

        new ContractTypeIdentifier(){
          Uri="LanvoTo.zalnebex.se/Contracts/Hourly/Component"},

      };
    }
    #endregion
    #region IRuleControl Members

    /// <summary>
    /// Each call builds a new rule instance whose text cache is looked up by the resource manager's
    /// base name.
    /// </summary>
    public override IRule CreateRule(LanvoTo.Contracts.RuleConfig config)
    {
      return new CalledInRule(config, this.GetLocalizedTextCache(CalledInRuleTxt.ResourceManager.BaseName));
    }

    /// <summary>
    /// Sets the default text domain of the three sub-editors to this rule's resources before
    /// nesting them in the main editor under the configuration path.
    /// </summary>
    protected override SimpleClientEditor GetConfigurationEditor()
    {
      CalledInRuleEditor ruleEdit = new CalledInRuleEditor();
      this.calledInRuleMapEditor.DefaultTextDomain = CalledInRuleTxt.ResourceManager.BaseName;
      this.calledInRuleReasonListEditor.DefaultTextDomain = CalledInRuleTxt.ResourceManager.BaseName;
      this.calledInUnitCompensationRuleMapEditor.DefaultTextDomain = CalledInRuleTxt.ResourceManager.BaseName;
      return ruleEdit.Create(UriEditor + "/Configuration", this.calledInRuleReasonListEditor, this.calledInRuleMapEditor, this.calledInUnitCompensationRuleMapEditor);
    }

    #endregion
  }
}
