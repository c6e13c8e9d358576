using System;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;

using LanvoTo.Transformations;

namespace LanvoTo.Items.Rubberband
{
   /// <summary>
   /// Collection with mappings from objectreferences to keys in the current instance.
   /// </summary>
   public class ReferenceMapCollection
   {
      /// <summary>
      /// These strings are the map names inside a collection. AccountMap's value differs from its
      /// field name, so callers must look maps up through these fields and never through literal
      /// text such as "AccountMap".
      /// </summary>
      public static readonly string NamedPeriodMap = "NamedPeriodMap";
      public static readonly string ScheduleIntervalTypeMap = "ScheduleIntervalTypeMap";
      public static readonly string AccountMap = "AccountReferenceMap";

      public static readonly string RegistrationReasonMap = "RegistrationReasonMap";

      /// <summary>
      /// Keyed by map name. Add goes through Dictionary.Add, so adding the same name twice throws
      /// ArgumentException.
      /// </summary>
      private Dictionary<string, ReferenceMap> collection;
      /// <summary>
      /// Remembered by the explicit cast operators so that Transfer knows which result object to
      /// fill.
      /// </summary>
      private ContractReferenceCollection contractResult;
      private CalcEngineReferenceCollection calcEngineResult;

      /// <summary>
      /// Creates a new instance of ReferenceMapCollection.
      /// </summary>
      public ReferenceMapCollection()
      {
         collection = new Dictionary<string, ReferenceMap>();
      }

    /// <summary>
       /// Tries to create typespecific versions of ReferenceMapCollections, belonging to the parameter objects.
       /// </summary>
       /// <param name="referenceCollection">
        /// ContractReferenceCollection or CalcengineReferenceCollection, (defined in the OPT_DATA web service). 
       /// </param>
       /// <returns>
        /// An instance of ReferenceMapCollection with proper name and content.
       /// </returns>
       public static ReferenceMapCollection Create(object referenceCollection)
      {
         // The type checks run in this order. An object of none of the four types yields an empty
         // collection, and GetMapFk then throws for every name.
         if (referenceCollection is CalcEngineReferenceCollection)
         {
            CalcEngineReferenceCollection cerc = referenceCollection as CalcEngineReferenceCollection;

            ReferenceMap sIntervalMap = new ReferenceMap();
            // The calc engine variants build only the schedule interval map. The contract variants
            // build all four maps.
            foreach (ScheduleIntervalTypeReference map in cerc.ScheduleIntervalTypeReferences)
            {
               // Service ids are turned into internal ids here, and Transfer turns them back with
               // ToIdentifierArray.
               sIntervalMap.Add(map.Value, IdentifierTransformations.ToInternalId(map.ScheduleIntervalType.Id));

            }

            ReferenceMapCollection collection = new ReferenceMapCollection();
            collection.Add(ScheduleIntervalTypeMap, sIntervalMap);

            return collection;
         }
         else if (referenceCollection is LanvoTo.Contracts.CalcEngineReferenceConfig)
         {
            LanvoTo.Contracts.CalcEngineReferenceConfig cerc = 
               referenceCollection as LanvoTo.Contracts.CalcEngineReferenceConfig;

            ReferenceMap sIntervalMap = new ReferenceMap();
            foreach (LanvoTo.Contracts.CalcEngineReference map in cerc.ScheduleIntervals)
            {
               // Config objects already carry internal ids, so Id is stored without conversion.
               sIntervalMap.Add(map.Value, map.Id);

            }

            ReferenceMapCollection collection = new ReferenceMapCollection();
            collection.Add(ScheduleIntervalTypeMap, sIntervalMap);

            return collection;
         }
         else if (referenceCollection is ContractReferenceCollection)
         {
            ContractReferenceCollection crc = referenceCollection as ContractReferenceCollection;

            ReferenceMap npMap = new ReferenceMap();
            foreach (NamedPeriodReference map in crc.NamedPeriodReferences)
            {
               npMap.Add(map.Value, IdentifierTransformations.ToInternalId(map.NamedPeriod.Id));
            }

            ReferenceMapCollection collection = new ReferenceMapCollection();
            collection.Add(NamedPeriodMap, npMap);
            ReferenceMap sIntervalMap = new ReferenceMap();
            foreach (ScheduleIntervalTypeReference map in crc.ScheduleIntervalTypeReferences)
            {
               sIntervalMap.Add(map.Value, IdentifierTransformations.ToInternalId(map.ScheduleIntervalType.Id));
            }

            collection.Add(ScheduleIntervalTypeMap, sIntervalMap);

            ReferenceMap accountMap = new ReferenceMap();
            foreach (AccountReference map in crc.AccountReferences)
            {
               accountMap.Add(map.Value, IdentifierTransformations.ToInternalId(map.Item.Id));
            }

            collection.Add(AccountMap, accountMap);

            ReferenceMap regReasonMap = new ReferenceMap();
            foreach (RegistrationReasonReference map in crc.RegistrationReasonReferences)
            {
               regReasonMap.Add(map.Value, IdentifierTransformations.ToInternalId(map.RegistrationReason.Id));
            }

            collection.Add(RegistrationReasonMap, regReasonMap);

            return collection;
         }
         else if (referenceCollection is LanvoTo.Contracts.ContractReferenceConfig)
         {
            LanvoTo.Contracts.ContractReferenceConfig crc = referenceCollection as LanvoTo.Contracts.ContractReferenceConfig;

            ReferenceMap npMap = new ReferenceMap();
            foreach (LanvoTo.Contracts.ContractReference map in crc.NamedPeriods)
            {
               npMap.Add(map.Value, map.Id);
            }

            ReferenceMapCollection collection = new ReferenceMapCollection();
            collection.Add(NamedPeriodMap, npMap);
            ReferenceMap sIntervalMap = new ReferenceMap();
            foreach (LanvoTo.Contracts.ContractReference map in crc.ScheduleIntervals)
            {
               sIntervalMap.Add(map.Value, map.Id);
            }

            collection.Add(ScheduleIntervalTypeMap, sIntervalMap);

            ReferenceMap accountMap = new ReferenceMap();
            foreach (LanvoTo.Contracts.ContractReference map in crc.Accounts)
            {
               accountMap.Add(map.Value, map.Id);
            }

            collection.Add(AccountMap, accountMap);

            ReferenceMap regReasonMap = new ReferenceMap();
            foreach (LanvoTo.Contracts.ContractReference map in crc.RegistrationReasons)
            {
               regReasonMap.Add(map.Value, map.Id);
            }

            collection.Add(RegistrationReasonMap, regReasonMap);

            return collection;
         }
         else
         {
            // Return a general one:
            return new ReferenceMapCollection();
         }
      }

      /// <summary>
      /// Adds another mapcollection to the current instance.
      /// </summary>
      /// <param name="name">
      /// Name (Type) of the mapcollection, use this as key for retrieving it.
      /// </param>
      /// <param name="map">
      /// The collection to add.
      /// </param>
      public void Add(string name, ReferenceMap map)
      {
         collection.Add(name, map);
      }

      /// <summary>
      /// Retrieve a map in the collection.
      /// </summary>
      /// <param name="name">
      /// Name (Type) of the mapcollection.
      /// </param>
      /// <param name="fk">
      /// The key to retrieve the valye for.
      /// </param>
      /// <returns>
      /// The correct value, or null.
      /// </returns>
      public int? GetMapVal(string name, int? fk)
      {
         ReferenceMap map = null;
         // An unknown name gets an empty map registered as a side effect. Contains for that name
         // then finds the map, where before it returned false.
         if (!collection.ContainsKey(name))
         {
            collection.Add(name, new ReferenceMap());
         }
         map = collection[name];

         return map.GetVal(fk);
      }

      /// <summary>
      /// Retrieve a map in the collection.
      /// </summary>
      /// <param name="name">
      /// Name (Type) of the mapcollection.
      /// </param>
      /// <param name="value">
      /// The value to retrieve the key for.
      /// </param>
      /// <returns>
      /// The correct foreign key, or null.
      /// </returns>
      public int? GetMapFk(string name, int? value)
      {
         ReferenceMap map = null;
         // Unlike GetMapVal, an unknown name throws ArgumentException here instead of adding an
         // empty map.
         if (!collection.ContainsKey(name))
         {
            throw new ArgumentException();
         }
         map = collection[name];

         return map.GetFk(value);
      }

      /// <summary>
      /// Checks if a mapcollection of the given name contains the key object.
      /// </summary>
      /// <param name="name">
      /// Name (Type) of the mapcollection.
      /// </param>
      /// <param name="fk">
      /// The foreign key to retrieve the value for.
      /// </param>
      /// <returns>
      /// True if it's contained (unless it ain't), false otherwise.
      /// </returns>
      public bool Contains(string name, int? fk)
      {
         // Never throws for an unknown name; it returns false.
         return collection.ContainsKey(name) && collection[name].Contains(fk);
      }

      /// <summary>
      /// Checks if a mapcollection of the given name contains the value object.
      /// </summary>
      /// <param name="name">
      /// Name (Type) of the mapcollection.
      /// </param>
      /// <param name="value">
      /// The value to retrieve the key for.
      /// </param>
      /// <returns>
      /// True if it's contained (unless it ain't), false otherwise.
      /// </returns>
      public bool ContainsValue(string name, int? value)
      {
         return collection.ContainsKey(name) && collection[name].ContainsValue(value);
      }


      /// <summary>
      /// The cast does not copy any map content. It creates an empty result, remembers it and
      /// returns it, and Transfer fills that same object later. Casting again replaces the
      /// remembered object, so only the most recently returned one gets filled.
      /// </summary>
      public static explicit operator ContractReferenceCollection(ReferenceMapCollection mapCollection)
      {
         return mapCollection.contractResult = new ContractReferenceCollection();
      }

      public static explicit operator CalcEngineReferenceCollection(ReferenceMapCollection mapCollection)
      {
         return mapCollection.calcEngineResult = new CalcEngineReferenceCollection();
      }

      /// <summary>
      /// Transfers the internal tables from a ReferenceMapCollection to a result object, 
      /// the type is decided at the time the instance was created. (The Create method)
      /// </summary>
      public void Transfer()
      {
         // Map names that are absent leave their list empty, so the result receives zero-length
         // arrays rather than null.
         List<NamedPeriodReference> npRef = new List<NamedPeriodReference>();
         List<ScheduleIntervalTypeReference> siRef = new List<ScheduleIntervalTypeReference>();
         List<AccountReference> acRef = new List<AccountReference>();
         List<RegistrationReasonReference> rrRef = new List<RegistrationReasonReference>();
         if (collection.ContainsKey(NamedPeriodMap))
         {
            foreach (var v in collection[NamedPeriodMap].Map)
            {
               // Value is read from each key, so every key must hold a value when Transfer runs.
               npRef.Add(new NamedPeriodReference() { Value = v.Key.Value, ValueSpecified = true, NamedPeriod = new NamedPeriod() { Id = IdentifierTransformations.ToIdentifierArray(v.Value) } });
            }
         }
         if (collection.ContainsKey(ScheduleIntervalTypeMap))
         {
            foreach (var v in collection[ScheduleIntervalTypeMap].Map)
            {
               siRef.Add(new ScheduleIntervalTypeReference() { Value = v.Key.Value, ValueSpecified = true, ScheduleIntervalType = new ScheduleIntervalType() { Id = IdentifierTransformations.ToIdentifierArray(v.Value) } });
            }
         }
         if (collection.ContainsKey(AccountMap))
         {
            foreach (var v in collection[AccountMap].Map)
            {
               acRef.Add(new AccountReference() { Value = v.Key.Value, ValueSpecified = true, Item = new Account() { Id = IdentifierTransformations.ToIdentifierArray(v.Value) } });
            }
         }
         if (collection.ContainsKey(RegistrationReasonMap))
         {
            foreach (var v in collection[RegistrationReasonMap].Map)
            {
               rrRef.Add(new RegistrationReasonReference() { Value = v.Key.Value, ValueSpecified = true, RegistrationReason = new RegistrationReason() { Id = IdentifierTransformations.ToIdentifierArray(v.Value) } });
            }

         }
         // When both casts were used, only the contract result is filled. When neither was used,
         // the built lists are discarded.
         if ((object)contractResult != null)
         {
            contractResult.NamedPeriodReferences = npRef.ToArray();
            contractResult.ScheduleIntervalTypeReferences = siRef.ToArray();
            contractResult.AccountReferences = acRef.ToArray();
            contractResult.RegistrationReasonReferences = rrRef.ToArray();
         }
         else if ((object)calcEngineResult != null)
         {
            // A calc engine result carries only schedule intervals; the other three lists are
            // dropped.
            calcEngineResult.ScheduleIntervalTypeReferences = siRef.ToArray();
         }
      }
   }
}
