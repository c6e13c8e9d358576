using System.Collections.Generic;
using LanvoTo.Contract.Base;
using LanvoTo.Contracts;

namespace LanvoTo.Contract.Hourly
{
  /// <summary>
  /// The hourly contract type, under the URI the rules name in their Contracts(); builds a contract
  /// from its rule configurations as the standard contract does.
  /// </summary>
  public class HourlyContractControl : ContractControlBase
  {
    public static string URI = "LanvoTo.zalnebex.se/Contracts/Hourly";
    public static string URIComponentControl = URI + "/Component";

    public HourlyContractControl()
      : base(URIComponentControl)
    {
      this.UriEditor = URIComponentControl + "/Editor";
    }

    public override ContractTypeIdentifier GetIdentifier()
    {
      return new ContractTypeIdentifier
      {
        Name = "Timlön",
        Uri = URIComponentControl,
        Version = this.GetType().Assembly.GetName().Version.ToString()
      };
    }

    public override IContract CreateContract(ContractConfig config)
    {
      List<IRule> l = new List<IRule>();
      HourlyContract contract = new HourlyContract(config, l);
      foreach (RuleConfig rule in config.RuleConfigs)
      {
        rule.Contract = contract;
        l.Add(getLocalComponent<IRuleControl>(rule.Uri).CreateRule(rule));
      }
      contract.Initialize();
      return contract;
    }
  }
}
