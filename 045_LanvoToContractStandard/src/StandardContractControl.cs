/*
 * Registers the standard contract type under its URIs and reports its name and assembly version.
 * It builds StandardContract instances by turning each rule config into a rule through the local
 * rule control at that config's URI. The setup, start and stop overrides only forward to the base.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contract.Base;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;

namespace LanvoTo.Contract.Standard
{
  public class StandardContractControl : ContractControlBase
  {
    public static string URI = "LanvoTo.zalnebex.se/Contracts/Standard";
    public static string URIComponentControl = URI + "/Component";

    #region constructors

    public StandardContractControl()
      : base(URIComponentControl)
    {
      // The editor URI becomes URI + "/Component/Editor".
      this.UriEditor = URIComponentControl + "/Editor";
    }

    #endregion

    #region IComponentControl Members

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

    public override ContractTypeIdentifier GetIdentifier()
    {
      var c = new ContractTypeIdentifier();
      c.Name = "Standardkontrakt";
      c.Uri = URIComponentControl;
      // The version comes from the assembly that holds this type.
      c.Version = this.GetType().Assembly.GetName().Version.ToString();
      
      return c;

    }

    public override IContract CreateContract(ContractConfig config)
    {
      List<IRule> l = new List<IRule>();
      foreach (RuleConfig rule in config.RuleConfigs)
      {
        // Rules keep the order of config.RuleConfigs, and each one is created by the local rule
        // control found at its URI.
        l.Add(getLocalComponent<IRuleControl>(rule.Uri).CreateRule(rule));
      }

      return new StandardContract(config,l);
    }


    #endregion
  }
}
