using System;
using DbUpgrader;
using DatabaseAdministrator;

namespace LanvoTo.Entities.Versioning
{
	/// <summary>
	/// Only the row list is supplied here, and no other members are added or overridden.
	/// </summary>
	public class WebTimeDbVersionGrid : DbVersionsGrid
	{
		/// <summary>
		/// Builds its result by calling AddRow once per version and returns nothing, so the outcome
		/// is whatever state AddRow accumulates.
		/// </summary>
		protected override void BuildMyVersionsGrid()
		{
			// The collection is fetched once and reused for every lookup below. Its keys are
			// strings such as "1.1" and "1.10", which stay distinct as text even though they would
			// be equal if read as decimal numbers.
			var metadataDictionary = Versioning.DataBaseMetadataDictionary();
			// Version and key follow one rule: for Version 1.0.0.N the key is "1.N". So revision 0
			// maps to "1.0", and revision 14 maps to "1.14". A new row must keep both numbers in
			// step.
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 0), metadataDictionary["1.0"]));					
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 1), metadataDictionary["1.1"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 2), metadataDictionary["1.2"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 3), metadataDictionary["1.3"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 4), metadataDictionary["1.4"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 5), metadataDictionary["1.5"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 6), metadataDictionary["1.6"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 7), metadataDictionary["1.7"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 8), metadataDictionary["1.8"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 9), metadataDictionary["1.9"]));		
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 10), metadataDictionary["1.10"]));		
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 11), metadataDictionary["1.11"]));				
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 12), metadataDictionary["1.12"]));			
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 13), metadataDictionary["1.13"]));	
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 14), metadataDictionary["1.14"]));
			// This row puts a converter object in the third slot and leaves the fourth out, unlike
			// the rows for revisions 16 and 60.
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 15), metadataDictionary["1.15"], new Converter_1_15()));
			// Passing null for the third slot lets the row supply only a fourth-slot object; the
			// rows for revisions 23, 38 and 61 follow the same pattern.
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 16), metadataDictionary["1.16"], null, new Converter_1_16()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 17), metadataDictionary["1.17"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 18), metadataDictionary["1.18"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 19), metadataDictionary["1.19"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 20), metadataDictionary["1.20"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 21), metadataDictionary["1.21"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 23), metadataDictionary["1.23"], null, new Converter_1_23()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 24), metadataDictionary["1.24"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 25), metadataDictionary["1.25"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 26), metadataDictionary["1.26"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 27), metadataDictionary["1.27"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 28), metadataDictionary["1.28"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 29), metadataDictionary["1.29"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 30), metadataDictionary["1.30"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 31), metadataDictionary["1.31"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 32), metadataDictionary["1.32"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 33), metadataDictionary["1.33"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 34), metadataDictionary["1.34"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 35), metadataDictionary["1.35"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 36), metadataDictionary["1.36"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 37), metadataDictionary["1.37"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 38), metadataDictionary["1.38"], null, new Converter_1_38()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 39), metadataDictionary["1.39"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 40), metadataDictionary["1.40"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 41), metadataDictionary["1.41"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 42), metadataDictionary["1.42"], new Converter_1_42()));
            AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 43), metadataDictionary["1.43"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 44), metadataDictionary["1.44"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 45), metadataDictionary["1.45"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 46), metadataDictionary["1.46"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 47), metadataDictionary["1.47"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 48), metadataDictionary["1.48"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 49), metadataDictionary["1.49"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 50), metadataDictionary["1.50"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 51), metadataDictionary["1.51"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 52), metadataDictionary["1.52"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 53), metadataDictionary["1.53"]));
            AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 54), metadataDictionary["1.54"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 55), metadataDictionary["1.55"], new Converter_1_55()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 56), metadataDictionary["1.56"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 57), metadataDictionary["1.57"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 58), metadataDictionary["1.58"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 59), metadataDictionary["1.59"]));
			// This is the only row that fills both slots, with Converter_1_60 in the third and
			// PostConverter_1_60 in the fourth.
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 60), metadataDictionary["1.60"], new Converter_1_60(), new PostConverter_1_60()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 61), metadataDictionary["1.61"], null, new PostConverter_1_61()));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 62), metadataDictionary["1.62"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 63), metadataDictionary["1.63"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 64), metadataDictionary["1.64"]));
			AddRow(new DbVersionsGridRow(new Version(1, 0, 0, 65), metadataDictionary["1.65"]));
		}		
	}
}
