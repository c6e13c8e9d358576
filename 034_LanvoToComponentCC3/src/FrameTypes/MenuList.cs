/*
 * Menu payload with a UInt16 count and a MenuEntry list that starts empty; the two are set
 * separately, and ToString prints both.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;
	using System.Collections.Generic;

	public class MenuList : Payload
	{
		public MenuList( ) : base()
		{
			list = new List<MenuEntry>();
		}

		[FieldOrder(1)]
		public UInt16 nrOf;

		[FieldOrder(2)]
		public List<MenuEntry> list;

		public override string ToString()
		{
			string s = String.Format("Nr of menus: {0}\n", nrOf);

			foreach( MenuEntry entry in list )
			{
				s += entry.ToString() + "\n";
			}

			return s;
		}
	};
};
