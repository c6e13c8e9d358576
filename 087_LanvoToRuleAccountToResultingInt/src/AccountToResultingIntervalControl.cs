/*
 * Sets up the configuration side of the account-to-interval rule. During setup it creates a map
 * editor for single rows and wraps it in a localized client interface. It starts that interface
 * after the base start, so setup must run before start. GetConfigurationEditor nests the same map
 * editor inside a new top-level configuration editor. CreateRule builds the runtime rule from a
 * stored config and a localized text cache. The rule needs no separate configuration step and
 * declares one identity contract.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;
using LanvoTo.Rule.Base;
using LanvoTo.Items.Rubberband;

//----------------------------------------------------------------------
// Regel för koppling av resultatkonto till schemaintervall.
//----------------------------------------------------------------------
namespace LanvoTo.Rule.AccountToResultingInterval
{
  /// <summary>
  /// Konfigurationshanterare, alltså kontrollkomponent för regel 
  /// AccountToResultingIntervalRule.
  /// </summary>
  public class AccountToResultingIntervalControl : RuleControlBase
  {
    /// <summary>
    /// Root address of the rule. The component URI, the editor URI and the nested map editor URI
    /// are all made by appending path segments to it, so changing it moves every one of them.
    /// </summary>
    public static string URI = "LanvoTo.zalnebex.se/Rules/AccountToResultingInterval";
    public static string URIComponentControl = URI + "/Component";

    // Editors/Interfaces/resources.
    SimpleClientEditor accountToResultingIntervalRuleMapEditor;

    /// <summary>
    /// Stays null until setup assigns it, and start calls start on it, so start depends on setup
    /// having run first.
    /// </summary>
    SimpleClientInterface accountToResultingIntervalRuleMapInterface;

    // ------------------------------------------------------------------------
    // Hanterar instansering.
    // ------------------------------------------------------------------------
    public AccountToResultingIntervalControl()
      : base(URIComponentControl)
    {
      // Normalt oförändrad för alla regler. 
      UriEditor = URIComponentControl + "/Editor";
    }
    // ------------------------------------------------------------------------
    public override void setup(
      IMaster master, IComponentManager cm,
      LogObject.Level logLevel, UInt64 logMask)
    {
      // Normalt oförändrad för alla regler.
      accountToResultingIntervalRuleMapEditor = new AccountToResultingIntervalMapEditor().Create(UriEditor + "/Configuration/Interval");

      // The map editor must exist before GetConfigurationEditor is used, because that method sets
      // the map editor's text domain and nests it as the child editor.
      base.setup(master, cm, logLevel, logMask);

      // Normalt oförändrad för alla regler.
      AddLocalizedClientInterface(this.accountToResultingIntervalRuleMapInterface = new SimpleClientInterface(master, this.accountToResultingIntervalRuleMapEditor));

      // Normalt oförändrad för alla regler.
      accountToResultingIntervalRuleMapInterface.setup(master, cm, logLevel, logMask);
    }
    // ------------------------------------------------------------------------
    protected override IEnumerable<LanguageResource> GetLanguageResources()
    {
      // Lazy iterator that yields the rule's own resources before those of the base class.
      LanguageResource sv_SE;
      LanguageResource en_GB;

      // Both the Swedish and the British English entries use the same resource manager; only the
      // Language tag tells them apart when the text is looked up.
      sv_SE = new LanguageResource();
      sv_SE.Language = "sv-SE";
      sv_SE.ResourceManger = AccountToResultingIntervalRuleTxt.ResourceManager;
      yield return sv_SE;

      en_GB = new LanguageResource();
      en_GB.Language = "en-GB";
      en_GB.ResourceManger = AccountToResultingIntervalRuleTxt.ResourceManager;
      yield return en_GB;

      // Appends the base class's resources after the two entries above.
      foreach (LanguageResource lr in base.GetLanguageResources())
      {
        yield return lr;
      }
    }

    // ------------------------------------------------------------------------
    protected override bool IsRuleConfigurationNeeded()
    {
      // Oförändrad (false) för denna regel.
      return false;
    }
    // ------------------------------------------------------------------------
    public override void start()
    {
      // The base component starts first, and only then does the map interface start.
      base.start();

      // Normalt oförändrad för alla regler.
      accountToResultingIntervalRuleMapInterface.start();
    }

    #region "Ger regelspecifik info."
    // ------------------------------------------------------------------------
    // Ger information om resp regel.
    // ------------------------------------------------------------------------
    public override RuleTypeIdentifier GetIdentifier()
    {
      // The display name is a fixed Swedish string and is not read from the resource manager.
      return new RuleTypeIdentifier()
      {
        Name = "regel för koppling av resultatkonto till schemaintervall",
        Uri = URIComponentControl
      };
    }
    // ------------------------------------------------------------------------
    public override ContractTypeIdentifier[] Contracts()
    {
      // A single contract is declared, so the returned array always has exactly one element.
      ContractTypeIdentifier[] ret = { new ContractTypeIdentifier() { Uri = "LanvoTo.zalnebex.se/Contracts/Identity/Component" } };

      return ret;
    }
    // ------------------------------------------------------------------------
    public override IRule CreateRule(RuleConfig config)
    {
      // The text cache is keyed by the same resource base name that GetConfigurationEditor uses as
      // its text domain, so the rule and the editors read the same texts.
      return new AccountToResultingIntervalRule(config, 
                          GetLocalizedTextCache(AccountToResultingIntervalRuleTxt.ResourceManager.BaseName));
    }
    // ------------------------------------------------------------------------
    protected override SimpleClientEditor GetConfigurationEditor()
    {
      // Every call builds a new top-level editor but reuses the one map editor made in setup,
      // whose text domain is reset here before it is nested.
      accountToResultingIntervalRuleMapEditor.DefaultTextDomain = AccountToResultingIntervalRuleTxt.ResourceManager.BaseName;
      SimpleClientEditor editor = new AccountToResultingIntervalEditor().Create(UriEditor + "/Configuration", accountToResultingIntervalRuleMapEditor);
      editor.DefaultTextDomain = AccountToResultingIntervalRuleTxt.ResourceManager.BaseName;
      return editor;
    }
    // ------------------------------------------------------------------------
    #endregion
  }
}
