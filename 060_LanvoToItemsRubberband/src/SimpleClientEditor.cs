using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using PRITANEX.Collections;
using PRITANEX.Logger;
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Items.Rubberband
{
   /// <summary>
   /// Core class to describe a client configuration (A.K.A "DisplayDescriptor" ;-)).
   /// </summary>
   [Serializable]
   [XmlInclude(typeof(OrganizationalUnit))]
   public class SimpleClientEditor
   {
      /// <summary>
      /// One logger shared by all editor instances.
      /// </summary>
      private static Log log = LogHandler.CreateLogger("SimpleClientEditor");
      /// <summary>
      /// XmlSerializer never writes static members, so this attribute changes nothing.
      /// </summary>
      [XmlIgnore]
      private static QualifiedTypeNames qtn = QualifiedTypeNames.Get();

      /// <summary>
      /// Type of the resource the class describes.
      /// </summary>
      [XmlIgnore]
      public Type ResourceType { get; set; }

      /// <summary>
      /// The name of the resource.
      /// </summary>
      public string ResourceTypeName
      {
         // Reading this throws NullReferenceException while ResourceType is unset. Writing it
         // resolves the name through qtn.
         get { return ResourceType.Name; }
         set { ResourceType = qtn.GetType(value); }
      }

      /// <summary>
      /// Text source of the resource.
      /// </summary>
      public string DefaultTextDomain
      {
         get { return this.defaultTextDomain; }
         set
         {
            // Set-once rule: after a non-empty value has been stored, any further assignment
            // throws. Assigning null or empty first does not lock it.
            if (!string.IsNullOrEmpty(this.defaultTextDomain))
            {
               throw new System.InvalidOperationException("TextDomain not changeable.");
            }
            this.defaultTextDomain = value;
         }
      }

      /// <summary>
      /// The languages where texts can be found.
      /// </summary>
      public Dictionary<string, LocalizedTextCache> TextCaches { get; set; }

      /// <summary>
      /// Finds the default text cache.
      /// </summary>
      private LocalizedTextCache DefaultTextCache
      {
         get
         {
            if (TextCaches != null &&
                (!string.IsNullOrEmpty(this.DefaultTextDomain)) &&
                TextCaches.ContainsKey(this.DefaultTextDomain))
            {
               return TextCaches[this.DefaultTextDomain];
            }
            return null;
         }
      }

      /// <summary>
      /// Text domain where enum texts are found.
      /// </summary>
      public string EnumTextDomain
      {
         get { return this.enumTextdomain; }
         set
         {
            // The constructor already stores a non-empty domain, so assigning a different value
            // throws. Assigning the same value, as XML deserialization does, is accepted.
            if (!string.IsNullOrEmpty(this.enumTextdomain) && this.enumTextdomain != value)
            {
               throw new System.InvalidOperationException("EnumTextDomain not changeable.");
            }
            this.enumTextdomain = value;
         }
      }

      /// <summary>
      /// Finds the enum text cache.
      /// </summary>
      public LocalizedTextCache EnumTextCache
      {
         get
         {
            if (TextCaches != null &&
                (!string.IsNullOrEmpty(this.EnumTextDomain)) &&
                TextCaches.ContainsKey(this.EnumTextDomain))
            {
               return TextCaches[this.EnumTextDomain];
            }
            else
            {
               return null;
            }
         }
      }

      /// <summary>
      /// Serializes the specified resource to a string.
      /// </summary>
      /// <param name="o">The object to serialize.</param>
      /// <returns>A string containing the serialized object.</returns>
      public String Serialize(object o)
      {
         // The serializer is built for ResourceType, not for o's own type. An object that is not
         // of ResourceType makes Serialize throw InvalidOperationException.
         XmlSerializer serializer = new XmlSerializer(ResourceType);
         StringWriter writer = new StringWriter();
         serializer.Serialize(writer, o);
         return writer.GetStringBuilder().ToString();
      }

      /// <summary>
      /// Deserializes the specified string.
      /// </summary>
      /// <param name="s">The string to deserialize.</param>
      /// <returns>The deserialized resource.</returns>
      public Object Deserialize(String s)
      {
         XmlSerializer serializer = new XmlSerializer(ResourceType);
         StringReader reader = new StringReader(s);
         try
         {
            return serializer.Deserialize(reader);
         }
         catch (Exception ex)
         {
            // Any deserialization failure falls back to NewDefaultValues(null). Without that
            // delegate, the original exception is rethrown with its stack kept.
            log.Warn("Using default values for resource {0} due to '{1}'.", ResourceType.Name, ex.Message);
            if (this.NewDefaultValues == null)
            {
               throw;
            }
            return this.NewDefaultValues(null);
         }
      }

      public T DeSerialize<T>(string xmlConfig)
      {
         // Added a TrimStart due to .net weirdness in io/3:res/feed
         // returnsing a response including whitespace.
         xmlConfig = xmlConfig.TrimStart(new char[] { ' ', '\n', '\r', '\t' });

         // An XML declaration must be the very first thing in the text, so leading whitespace
         // would make deserialization fail. A null xmlConfig throws before this point.
         StringReader reader = new StringReader(xmlConfig);
         XmlSerializer serializer = new XmlSerializer(typeof(T));
         return (T)serializer.Deserialize(reader);
      }

      /// <summary>
      /// Describes any web services to use.
      /// </summary>
      public TryUpgradeDeserialize TryUpgradeDeserialize { get; set; }
      /// <summary>
      /// Members marked XmlIgnore are never read from configuration XML and must be assigned in
      /// code.
      /// </summary>
      [XmlIgnore]
      public GetIdentity GetIdentity { get; set; }
      [XmlIgnore]
      public ServiceDescriptionGet[] ServiceGets { get; set; }
      public LocalGetItems LocalGetItems { get; set; }
      [XmlIgnore]
      public ServiceDescriptionDelete ServiceDescriptionDelete { get; set; }
      public ServiceDescriptionAdd ServiceDescriptionAdd { get; set; }
      public ServiceDescriptionCustom ServiceDescriptionCustom { get; set; }
      [XmlIgnore]
      public ServiceDescriptionUpdate ServiceDescriptionUpdate { get; set; }
      [XmlIgnore]
      public ServiceDescriptionPrint ServiceDescriptionPrint { get; set; }

      /// <summary>
      /// Always non-null after construction. ChildEditors and DetailedChildEditors may stay null,
      /// and CreateItemDescription substitutes empty lists for them.
      /// </summary>
      public List<ActionDescription> ActionList;

      public List<ReferenceValueDescription> ChildEditors;
      public List<ReferenceValueDescription> DetailedChildEditors;

      /// <summary>
      /// Keyed by culture name, e.g. "en-US". The language-neutral description lives in
      /// ItemDescription instead.
      /// </summary>
      private Dictionary<string, ItemDescription> itemDescriptionsLanguages;

      /// <summary>
      /// A function that is called when the resource cannot be deserialized.
      /// </summary>
      [XmlIgnore]
      public NewDefaultValues NewDefaultValues { get; set; }

      /// <summary>
      /// Makes it possible to control the name of an object.
      /// </summary>
      [XmlIgnore]
      public ToItemName ItemName { get; set; }

      /// <summary>
      /// Makes it possible to toggle hide/show an object in a list.
      /// </summary>
      [XmlIgnore]
      public ToItemIsHidden ItemIsHidden { get; set; }

      private string defaultTextDomain;

      private string enumTextdomain;

      /// <summary>
      /// Initalizes a new instance of the SimpleClientEditor type.
      /// </summary>
      public SimpleClientEditor()
      {
         itemDescriptionsLanguages = new Dictionary<string, ItemDescription>();
         ActionList = new List<ActionDescription>();
         enumTextdomain = "LanvoTo.Component.Organization.Items.LocalizedEnumTypesTxt";
      }

      /// <summary>
      /// Used for debugging, remove all referenceposts that are null.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="l"></param>
      /// <returns></returns>
      private List<T> RemoveNull<T>(List<T> l)
      {
         // Returns a new list without null entries, leaving the input unchanged, and writes a
         // console notice when any were dropped.
         List<T> nullList = new List<T>();
         List<T> removedList = new List<T>();
         foreach (T item in l)
         {
            if (!ReferenceEquals(item, null))
            {
               removedList.Add(item);
            }
            else
            {
               nullList.Add(item);
            }
         }
         if (nullList.Count > 0)
         {
            Console.WriteLine("Det är tomma entryn!");
         }
         return removedList;
      }

      /// <summary>
      /// Creates a default ItemDescription instance using a default language.
      /// </summary>
      /// <returns></returns>
      public SimpleClientEditor CreateItemDescription()
      {
         // With an empty language, GetText always returns the configured texts, and the result
         // becomes ItemDescription.
         return CreateItemDescription(string.Empty);
      }

      /// <summary>
      /// Creates an ItemDescription using a specific language.
      /// </summary>
      /// <param name="language">
      /// The culture of the strings, e.g. en-US
      /// </param>
      /// <returns></returns>
      public SimpleClientEditor CreateItemDescription(string language)
      {
         ItemDescription id = new ItemDescription();

         // The configured list instance itself is assigned, so every language's description shares
         // it.
         id.InlineList = ChildEditors != null ? ChildEditors : new List<ReferenceValueDescription>();
         id.InlineListDetailed = DetailedChildEditors != null ? DetailedChildEditors : new List<ReferenceValueDescription>();

         id.Uri = ComponentUri;
         id.UriDescription = ComponentUri;
         id.DescriptionName = DescriptionName;
         id.Caption = GetText(language, this.DefaultTextCache, CaptionTextId, Caption);
         id.ToolTip = GetText(language, this.DefaultTextCache, ToolTipTextId, ToolTip);

         id.GroupList = new List<ValueGroupDescription>();
         // FieldGroupList must be non-null here or the loop throws.
         foreach (SimpleClientEditorFieldGroup cf in FieldGroupList)
         {

            ValueGroupDescription vg = new ValueGroupDescription();
            vg.GroupName = GetText(language, this.DefaultTextCache, cf.GroupNameTextId, cf.GroupName);
            vg.ToolTip = GetText(language, this.DefaultTextCache, cf.ToolTipTextId, cf.ToolTip);
            vg.Collapsed = false;

            // Fat-lady-convert, consume the field (and label) list. :-(
            cf.FieldList = cf.List.ToList(); // <-- This here consumes and destroys any smart state
            // that the IEnumerable implements, so make sure you create new lists each time
            // you repopulate a field group.
            foreach (var cfItem in cf.FieldList)
            {

               // Localized texts are written to the object returned by Clone. The enum branch
               // still reads identifiers and values from the configured cfItem.ValueDescription.
               ValueDescription vd = (ValueDescription)cfItem.ValueDescription.Clone();
               vd.Label = GetText(language, this.DefaultTextCache, vd.LabelTextId, vd.Label);
               vd.ToolTip = GetText(language, this.DefaultTextCache, vd.ToolTipTextId, vd.ToolTip);

               // Handle enum types
               if (cfItem.ValueDescription is EnumValueDescription)
               {
                  EnumValueDescription origEnum = ((EnumValueDescription)cfItem.ValueDescription);
                  EnumValueDescription targetEnum = (EnumValueDescription)vd;
                  // An empty language also enters this branch. GetText then returns each
                  // identifier unchanged, so Values become the sorted identifiers.
                  if (!ReferenceEquals(origEnum.ValueIdentifiers, null) && !ReferenceEquals(language, null))
                  {
                     // Without an enum text cache, nothing is assigned to targetEnum.Values in
                     // this branch.
                     if (this.EnumTextCache != null)
                     {
                        LocalizedTextCache enumTextCache = this.EnumTextCache;

                        if (!string.IsNullOrEmpty(origEnum.ValueTextDomain))
                        {
                           // TextCaches is non-null here because EnumTextCache was. A domain
                           // missing from it throws KeyNotFoundException.
                           enumTextCache = this.TextCaches[origEnum.ValueTextDomain];
                        }
                        targetEnum.Values = new List<string>();
                        foreach (var value in origEnum.ValueIdentifiers)
                        {
                           targetEnum.Values.Add(this.GetText(language, enumTextCache, value, value));
                        }
                        // CompareTo is culture-sensitive, so the order follows the current culture
                        // and no longer matches ValueIdentifiers. Example: identifiers Open,
                        // Closed are shown as Closed, Open.
                        targetEnum.Values = targetEnum.Values.OrderBy(delegate(string a, string b) { return a.CompareTo(b); }).ToList();
                        if (!string.IsNullOrEmpty(targetEnum.DefaultIdentifier))
                        {
                           // The default text is localized only when an identifier for it is
                           // configured; otherwise the configured Default stays.
                           targetEnum.Default = this.GetText(language, enumTextCache, targetEnum.DefaultIdentifier, targetEnum.Default);
                        }
                     }
                  }
                  else
                  {
                     // With no identifiers or a null language, the original Values list itself is
                     // reused.
                     targetEnum.Values = origEnum.Values;
                  }
               }

               vg.DescrList.Add(vd);
            }
            id.GroupList.Add(vg);
         }

         List<ActionDescription> actionList = new List<ActionDescription>();
         foreach (ActionDescription a in ActionList)
         {
            ActionDescription action = (ActionDescription)a.Clone();
            action.Label = GetText(language, this.DefaultTextCache, action.LabelTextId, action.Label);
            actionList.Add(action);
         }
         id.ActionList = actionList;

         if (string.IsNullOrEmpty(language))
         {
            // Create the default text container
            ItemDescription = id;
         }
         else
         {
            // Create/replace the language specific container
            if (!itemDescriptionsLanguages.ContainsKey(language))
            {
               itemDescriptionsLanguages.Add(language, id);
            }
            else
            {
               // A repeated call for the same language replaces the earlier description.
               itemDescriptionsLanguages[language] = id;
            }
         }

         // Returns this instance so calls can be chained.
         return this;
      }

      /// <summary>
      /// Localizes only when a language, a cache and a text id are all present. Otherwise the
      /// configured default text is returned as is.
      /// </summary>
      private string GetText(string language, LocalizedTextCache cache, string textId, string defaultText)
      {
         if (!string.IsNullOrEmpty(language) &&
            !ReferenceEquals(cache, null) &&
            !string.IsNullOrEmpty(textId))
         {
            return cache.GetText(textId);
         }
         else
         {
            return defaultText;
         }
      }

      /// <summary>
      /// Menu which this editor will be located in.
      /// </summary>
      public String Menu { get; set; }

      /// <summary>
      /// Identifier of the client menu text
      /// </summary>
      public String MenuTextId { get; set; }

      /// <summary>
      /// The URI for this instance.
      /// </summary>
      public String ComponentUri { get; set; }

      /// <summary>
      /// The caption of the client editor window.
      /// </summary>
      public String Caption { get; set; }

      /// <summary>
      /// The identifier in the resource file that maps to the caption text.
      /// </summary>
      public String CaptionTextId { get; set; }

      /// <summary>
      /// The tool tip.
      /// </summary>
      public String ToolTip { get; set; }

      /// <summary>
      /// The identifier in the resource file that maps to the tool tip text.
      /// </summary>
      public String ToolTipTextId { get; set; }

      public RightsAttribute[] RightsAttributes { get; set; }

      /// <summary>
      /// Field description containing the name of the resource.
      /// </summary>
      [XmlIgnore]
      public ValueDescription DescriptionName { get; set; }

      /// <summary>
      /// The content of Descriptor.xml for the one and only language nonspecific editor ("The default").
      /// </summary>
      [XmlIgnore]
      public ItemDescription ItemDescription { get; set; }

      /// <summary>
      /// Returns the content of Descriptor.xml for the one and only currently active UICultureInfo e.g. the currently used language.
      /// </summary>
      /// <returns>
      /// An instance of ItemDescription.
      /// </returns>
      public ItemDescription GetItemDescription()
      {
         // Without a default text cache there is nothing to localize. ItemDescription stays null
         // until CreateItemDescription() has run. The invariant culture has no name, and
         // CreateItemDescription keeps the texts for an empty language in ItemDescription.
         if (object.ReferenceEquals(null, this.DefaultTextCache) || CultureInfo.CurrentUICulture.Name.Length == 0)
         {
            return this.ItemDescription;
         }
         else
         {
            // The key is the current UI culture name, e.g. "sv-SE".
            string language = CultureInfo.CurrentUICulture.Name;

            lock (this.itemDescriptionsLanguages)
            {
               // Hinna dit innan en annan tråd gör det via anropet
               // till CreateItemDescription
               if (!this.itemDescriptionsLanguages.ContainsKey(language))
               {
                  this.CreateItemDescription(language);
               }
            }
            return this.itemDescriptionsLanguages[language];
         }

      }

      /// <summary>
      /// The group list to place items in.
      /// </summary>
      public List<SimpleClientEditorFieldGroup> FieldGroupList { get; set; }

      private TSValue Convert(object resource, string property)
      {
         return null;
      }
   }
}
