using System;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import {
  /// <summary>
  /// A stored contract and whether it has already been handed out.
  /// </summary>
  class ContractEntry {
    public Boolean IsDefined { get; set; }
    public Contract Contract { get; set; }
  }

  /// <summary>
  /// Stores contracts by name in a hastable.
  /// </summary>
  public class ContractStore {

    Dictionary<string, ContractEntry> contractList;

    public ContractStore () {
      contractList = new Dictionary<string, ContractEntry> ();
    }
    
    public void Add(Contract contract) {
      // Names must be unique; adding a second contract with the same name throws.
      contractList.Add (contract.Name, new ContractEntry () { Contract = contract });
    }

    /// <summary>
    /// At the first retrival the stored contract is returned.
    /// After that a new contract with the same name is returned.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Contract this[string name] {
      get {
        // An unknown name throws KeyNotFoundException.
        ContractEntry res = contractList [name];
        if (res.IsDefined) {
          // Later reads get a fresh Contract carrying only the name, without the options, rules,
          // reasons or type of the stored one.
          Contract clone = new Contract ();
          clone.Name = name;
          return clone;
        } else {
          res.IsDefined = true;
          return res.Contract;
        }
      }
    }
  }


  /// <summary>
  /// Dummy contracts
  /// </summary>
  public class CreateContracts {
    readonly public static string Hourly_Contract = "Timanställd";
    readonly public static string Clerk_Contract = "Tjänsteman";
    ContractStore contracts;

    /// <summary>
    /// Both contracts start with no rules and the same registration reasons from the terminal data.
    /// </summary>
    public CreateContracts (C7TermByte termByte) {
      contracts = new ContractStore ();
      contracts.Add (new Contract () { 
        Name = Hourly_Contract, 
        Options = "Options", 
        Rules = new ContractRule[]{}, 
        RegistrationReasons = termByte.RegistrationReasonGroupCollection.ContractReasonGroups(),
        Type = "Identitetskontrakt"
      });
      contracts.Add (new Contract () { 
        Name = Clerk_Contract, 
        Options = "Options", 
        Rules = new ContractRule[]{}, 
        RegistrationReasons = termByte.RegistrationReasonGroupCollection.ContractReasonGroups(),
        Type = "Identitetskontrakt"
      });
    }
    public ContractStore Contracts { 
      get { return contracts; } 
    }
  }

}
