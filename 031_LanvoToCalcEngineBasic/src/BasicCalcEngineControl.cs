/*
 * Plugs the basic calc engine into the component host by publishing its identifier, its texts, its
 * engine factory and its configuration editor. setup first creates the two child editors, then
 * runs the base setup, then wraps each child editor in a client interface that it registers and
 * sets up. GetConfigurationEditor hands these same child editors to the top-level editor, so it
 * relies on setup having created them.
 */
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Shared.Items;
using System.Collections.Generic;
using LanvoTo.CalcEngine.Base;
using LanvoTo.Contracts;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
namespace LanvoTo.CalcEngine.Basic
{
  public class BasicCalcEngineControl : CalcEngineControlBase
  {
    public static string URI = "LanvoTo.zalnebex.se/CalcEngines/Basic";
    /// <summary>
    /// The component URI is the root for the editor URIs built in the constructor and in setup.
    /// </summary>
    public static string URIComponentControl = URI + "/Component";

    SimpleClientEditor accountReferenceEditor;
    SimpleClientInterface accountReferenceInterface;
    SimpleClientEditor timeAmountReferenceEditor;
    SimpleClientInterface timeAmountReferenceInterface;

    public BasicCalcEngineControl() :
      base(URIComponentControl)
    {
      this.UriEditor = URIComponentControl + "/Editor";
      this.Menu = "Projekt/Beräkningsmodell grundläggande";
    }

    public override void setup(Zalnebex.LanvoTo.Component.IMaster master, Zalnebex.LanvoTo.Component.IComponentManager cm, Zalnebex.LanvoTo.Component.LogObject.Level logLevel, ulong logMask)
    {
      // The child editors are created before base.setup and kept in fields for
      // GetConfigurationEditor to reuse.
      accountReferenceEditor = BasicCalcEngineScheduleInterval2AccountReferenceEditor.Create(this.UriEditor + "/Configuration/AccountReference");
      timeAmountReferenceEditor = BasicCalcEngineTimeAmountReferenceEditor.Create(this.UriEditor + "/Configuration/TimeAmountReference");     

      base.setup(master, cm, logLevel, logMask);

      // Each interface is added to the localized interfaces before its own setup is called.
      accountReferenceInterface = new SimpleClientInterface(master, accountReferenceEditor);
      this.AddLocalizedClientInterface(accountReferenceInterface);
      accountReferenceInterface.setup(master, cm, logLevel, logMask);

      timeAmountReferenceInterface = new SimpleClientInterface(master, timeAmountReferenceEditor);
      this.AddLocalizedClientInterface(timeAmountReferenceInterface);
      timeAmountReferenceInterface.setup(master, cm, logLevel, logMask);
    }

    protected override IEnumerable<LanguageResource> GetLanguageResources()
    {
      // Both languages share one resource manager; the base class resources follow after this
      // component's own resources.
      yield return new LanguageResource() { Language = "sv-SE", ResourceManger = BasicCalcEngineTxt.ResourceManager };
      yield return new LanguageResource() { Language = "en-GB", ResourceManger = BasicCalcEngineTxt.ResourceManager };
      foreach (var a in base.GetLanguageResources())
        yield return a;
    }

    public override void start()
    {
      base.start();
    }

    public override void stop(bool forced)
    {
      base.stop(forced);
    }

    public override CalcEngineTypeIdentifier GetIdentifier()
    {
      // The version is read from this assembly, so it changes whenever the assembly version
      // changes.
      return new CalcEngineTypeIdentifier() { Name = "Grundläggande projektberäkningsmodell", Uri = URIComponentControl, Version = this.GetType().Assembly.GetName().Version.ToString() };
    }

    public override ICalcEngine CreateCalcEngine(CalcEngineConfig config)
    {
      // The engine gets its text cache through the resource manager's base name, and Initialize
      // runs before the engine is returned.
      BasicCalcEngine calcEngine = new BasicCalcEngine(config, this.GetLocalizedTextCache(BasicCalcEngineTxt.ResourceManager.BaseName));
      calcEngine.Initialize();

      return calcEngine;
    }

    protected override SimpleClientEditor GetConfigurationEditor()
    {
      var editor = new BasicCalcEngineEditor();
      var config = editor.Create(this.UriEditor + "/Configuration", accountReferenceEditor, timeAmountReferenceEditor);
      // The editor's texts are resolved in the same text domain as the engine's texts.
      config.DefaultTextDomain = BasicCalcEngineTxt.ResourceManager.BaseName;
      return config;
    }
  }
}
