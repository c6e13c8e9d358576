/*
 * Hosts one SimpleClientInterface for each editor returned by RubberBandHelper.Create, and passes
 * setup, start and stop on to each of them. At start, it removes the project-entry and cost-centre
 * field groups from each editor when the matching license is not valid. It then rebuilds the
 * editor's item description before starting the interface. It also offers two resource managers in
 * sv-SE and en-GB ahead of the language resources from the base class.
 */
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Logger;
using LanvoTo.Items.Rubberband;
using System;
using System.Collections.Generic;
using LanvoTo.Bocif;


namespace LanvoTo.Component.Organization.Items.RubberBand
{
	public class SimpleClientComponent : ComponentBaseSimpleClient, IComponentControl
	{
		private List<SimpleClientInterface> clientList;
		/// <summary>
		/// Default component name used by the parameterless constructor.
		/// </summary>
		private static string URI = "LanvoTo.zalnebex.se/RubberBand/SimpleClientComponent";

		public SimpleClientComponent()
			: this(URI, Type.Other, 1000, 1000)
		{
		}

		public SimpleClientComponent(string name, Type type, uint heartBeat, uint shutDownTime)
			: base(name, type, heartBeat, shutDownTime)
		{
			clientList = new List<SimpleClientInterface>();
		}


		#region Overridden ComponentBase methods
		public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
		{
			// A new list is made on each setup, so interfaces from an earlier setup are not kept.
			clientList = new List<SimpleClientInterface>();			

			base.setup(master, cm, logLevel, logMask, parameters);

			// Initiating the eam typename static
			LanvoTo.Items.Rubberband.QualifiedTypeNames.Get();						

			
			List<SimpleClientEditor> editors = RubberBandHelper.Create();
			foreach (SimpleClientEditor ce in editors)
			{
				// The default text domain is set before the editor is wrapped in its interface.
				ce.DefaultTextDomain = CommonParameterEditorTxt.ResourceManager.BaseName;				
				SimpleClientInterface sce = new SimpleClientInterface(m_master, ce);
				// Registered with the base class and also kept in clientList, so start and stop
				// can reach it.
				this.AddLocalizedClientInterface(sce);
				
				clientList.Add(sce);
			}

			// Each interface is set up only after all of them have been created and registered.
			foreach (SimpleClientInterface sce in clientList) 			
			{
				sce.setup(master, cm, logLevel, logMask);					
			}
		}

		protected override IEnumerable<LanguageResource> GetLanguageResources()
		{
			yield return new LanguageResource() { Language = "sv-SE", ResourceManger = CommonParameterEditorTxt.ResourceManager };
			yield return new LanguageResource() { Language = "en-GB", ResourceManger = CommonParameterEditorTxt.ResourceManager };
			yield return new LanguageResource() { Language = "sv-SE", ResourceManger = LocalizedEnumTypesTxt.ResourceManager };
			yield return new LanguageResource() { Language = "en-GB", ResourceManger = LocalizedEnumTypesTxt.ResourceManager };
			
			foreach (var item in base.GetLanguageResources())
			{
				yield return item;
			}
		}


		public override void start()
		{
			// The base component starts first, then the licenses are checked once for all editors.
			base.start();

			bool isLicenseValidCostCenter = PRITANEX.License.LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Kostnadsställesystemet");
			bool isLicenseValidProject = PRITANEX.License.LicenseRuntimeCaller.IsLicenseObjectValid("Delsystem: Projektsystemet");
			
			foreach (var item in clientList)
			{
				
				// En utfasning av licens check för projekt och kostnadsställe
				for (int i = item.ClientEditor.FieldGroupList.Count - 1; i >= 0; i--)
				{
					// Scanning from the end lets RemoveAt run without shifting groups not yet
					// visited. The break removes at most one group with this name, the last one.
					var eFieldGroup = item.ClientEditor.FieldGroupList[i];
					// The group name must match this exact Swedish text; any other name is kept.
					if (eFieldGroup.GroupName == "Inställningar för projektinmatning" && !isLicenseValidProject)
					{
						item.ClientEditor.FieldGroupList.RemoveAt(i);
						break;
					}
				}

				for (int i = item.ClientEditor.FieldGroupList.Count - 1; i >= 0; i--)
				{
					var eFieldGroup = item.ClientEditor.FieldGroupList[i];
					if (eFieldGroup.GroupName == "Inställningar för inmatning av kostnadsställe" && !isLicenseValidCostCenter)
					{
						item.ClientEditor.FieldGroupList.RemoveAt(i);
						break;
					}
				}

				// The description without a language was built before the groups were removed.
				item.ClientEditor.CreateItemDescription();
				// Each interface starts only after its editor's groups and item description are
				// final.
				item.start();
			}
		}

		public override void stop(bool forced)
		{
			// Interfaces are stopped before the base component.
			foreach (var item in clientList)
			{
				item.stop(forced);
			}

			base.stop(forced);
		}
		#endregion Overridden ComponentBase methods
	}
}
