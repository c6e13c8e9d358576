/*
 * Describes to a generic client editor how to list, look up, label and edit calculation engine
 * records. Both lookups call the same GetAll service method. The editor then either streams every
 * returned engine or keeps only those whose internal id matches a given engine. Create builds the
 * whole description in one object initializer and hands it to CreateItemDescription.
 */
using PRITANEX.Shared.Items;
using System.Collections.Generic;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CalcEngine.Base
{
	/// <summary>
	/// Holds no state, so the two iterators can be passed as delegates to the service descriptions
	/// built in Create.
	/// </summary>
	public class CalcEngineTypeEditorList
	{
		// List all objects in the collection get response
		public IEnumerable<object> Iterator(object result)
		{
			// Cast the result to an array of objects
			var objectArray = result as WebTime.Bocif.CalcEngine[];

			// Iterate over all entries
			foreach (var obj in objectArray)
			{
				// The cast and the loop are deferred, so they run only when the caller first
				// enumerates. The result is expected to be a CalcEngine array.
				yield return obj;
			}
		}
		
		// List the objects in the collection get response that match the predicate
		public IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
		{
			// Cast the result to an array of objects
			var resources = resourcePredicate as WebTime.Bocif.CalcEngine;
			// The predicate supplies only the id to match, and the result is the full list
			// returned by GetAll.
			var objectArray = result as WebTime.Bocif.CalcEngine[];

			// Iterate over all entries
			foreach (var obj in objectArray)
			{
				// Ids are compared after ToInternalId on both sides. Every engine with an equal
				// internal id is yielded in array order, so duplicates all come through.
				if (obj.Id.ToInternalId() != resources.Id.ToInternalId()) continue;
				yield return obj;
			}
		}

		/// <summary>
		/// Returns the description produced by CreateItemDescription. editorUri becomes its
		/// ComponentUri.
		/// </summary>
		public LanvoTo.Items.Rubberband.SimpleClientEditor Create(string editorUri)
		{
			// ItemName uses a direct cast, so every item it labels must be a CalcEngine.
			return new SimpleClientEditor
			{
				ComponentUri = editorUri,
				DescriptionName = new StringValueDescription(), // The name of the creation dialog.
				ItemName = delegate(object result) { var x = (WebTime.Bocif.CalcEngine)result; return new TSString(x.Name); }, // Define a conversion from an object to a string
				RightsAttributes = new WebTime.Bocif.RightsAttribute[] { WebTime.Bocif.RightsAttribute.Read }, // The required rights for get.
				ServiceGets = new[]
				{
					new ServiceDescriptionGet
					{
						// The first get lists all engines through Iterator. The second uses the
						// same call but takes the Id field as its argument and filters through
						// IteratorPredicate. Neither Parameters delegate reads resourcePredicate,
						// so the service always receives the default organization,
						// ViewPeriod.Always and an empty string, and any filtering happens in
						// IteratorPredicate.
						Interface = typeof (WebTime.Bocif.IBocifService<WebTime.Bocif.CalcEngine>), // The service for the iterator.
						Parameters = delegate(object resourcePredicate) { var x = WebTime.Bocif.OrganizationIdentifier.Default; return new object[] { x, WebTime.Bocif.ViewPeriod.Always, "" }; }, // Current viewperiod
						MethodName = "GetAll",
						GetIterator = this.Iterator,
					},
					new ServiceDescriptionGet
					{
						Interface = typeof (WebTime.Bocif.IBocifService<WebTime.Bocif.CalcEngine>), // The service for the iterator.
						Parameters = delegate(object resourcePredicate) { var x = WebTime.Bocif.OrganizationIdentifier.Default; return new object[] { x, WebTime.Bocif.ViewPeriod.Always, "" }; }, // Current viewperiod
						FieldPath = new FieldDescription {ResourceTypeName="LanvoTo.WebTime.Bocif.CalcEngine"},
						MethodName = "GetAll",
						GetIteratorPredicate = this.IteratorPredicate,
						ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]
						{
							new SimpleClientEditorFieldDescription{ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine", FieldName = "Id", TSValueTypeName="M3.Shared.Items.TSIdent",  ValueDescription=new IdentValueDescription{}},
						}
					},
				},
				
				ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
				FieldGroupList = new List<SimpleClientEditorFieldGroup>
					{
					new SimpleClientEditorFieldGroup
						{
							// The single group holds the Id, Name and Type fields, in that order.
							GroupName = "Namn",
							Collapsed = false,
							FieldList = new List<SimpleClientEditorFieldDescription>
							{
								new SimpleClientEditorFieldDescription
								{
									// Id is marked as the identity and hidden, so it identifies
									// the record without being shown. It matches the argument
									// field used by the predicate lookup.
									ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
									FieldName = "Id",
									TSValueTypeName = "M3.Shared.Items.TSIdent",
									ValueDescription = new IdentValueDescription
									{
										IsIdentity = true,
										Hidden = true
									}
								},
								new SimpleClientEditorFieldDescription
								{
									ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
									FieldName = "Name",
									TSValueTypeName = "M3.Shared.Items.TSString",
									ValueDescription = new StringValueDescription
									{
										Label = "Namn",
										ToolTip = "Ange namnet på avtalet.",
										Hidden = false,
										Nullable = false,
										DefaultValue = new TSString("defaultValue"),
										MinLen = 0,
										MaxLen = 4000
									}
								},
								new SimpleClientEditorFieldDescription
								{
									ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
									FieldName = "Type",
									TSValueTypeName = "M3.Shared.Items.TSString",
									IsReadonly = true,
									ValueDescription = new StringValueDescription
									{
										ToolTip="Namnet på beräkningsmodellen.",
										Label = "URI för beräkningsmodellen",
										Nullable = false,
										DefaultValue = new TSString("defaultValue"),
										MinLen = 0,
										MaxLen = 4000
									}
								},
							}
						}
					},
				DetailedChildEditors = new List<ReferenceValueDescription>(),
				ChildEditors = new List<ReferenceValueDescription>(),
				ActionList = new List<ActionDescription>(),
			}.CreateItemDescription();
		}
	}
}
