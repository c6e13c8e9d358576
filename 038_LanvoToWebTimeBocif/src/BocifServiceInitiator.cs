/*
 * Creates and sets up one BocifService<T> for each registered resource when the component is set
 * up.
 */
using System;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Bocif;
using static Zalnebex.LanvoTo.Component.LogObject;

namespace LanvoTo.WebTime.Bocif
{
	public class BocifServiceInitiator : ComponentBase, IComponentControl
	{
		public BocifServiceInitiator() : base("LanvoTo.zalnebex.se/Bocif/Services/BocifServiceInitiator", Type.Normal, 1000, 1000)
		{
		}

		public override void setup(IMaster master, IComponentManager cm, Level logLevel, ulong logMask)
		{
			foreach (var resourceDescription in Resource.GetAllResources())
			{
				// T is the resource type from each description's factory, and the name goes to the
				// string constructor, so each service gets its own URI; the instances are not kept
				// here.
				var genericServiceType = typeof(BocifService<>).MakeGenericType(resourceDescription.Factory().ResourceType);
				var service = ((BocifService)Activator.CreateInstance(genericServiceType, resourceDescription.Name));
				service.setup(master, cm, logLevel, logMask);
			}
		}
	}
}
