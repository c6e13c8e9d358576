/*
 * Models a log4net XML configuration as a tree of typed objects that can be read from an
 * XmlElement and written back. Static constructors register one delegate per element name
 * (log4net, appender, layout, filter, mapping, logger, root, appender-ref). AppenderFactory and
 * FilterFactory then pick a subclass from the element's type attribute. While reading, the
 * AddAttribute, AddParameter and AddSubNode overrides copy recognised items into properties and
 * pass the rest to the base class. When writing, OnWriteXml sends the properties back out through
 * the base versions of those methods, and LogLevelConverter maps between level strings and
 * LogLevel.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace TsMasterConfig
{
  /// <summary>
  /// Root of the tree, matching the log4net element. It keeps appenders, the root logger and named
  /// loggers in separate typed members rather than as generic sub-nodes.
  /// </summary>
  public class LogSettings : XmlConfigNode
  {
    /// <summary>
    /// In log4net's pattern syntax %-5level pads the level name on the right to five characters, so
    /// INFO and ERROR line up. PatternLayoutConfig.Default uses this pattern.
    /// </summary>
    public const string DefaultLayoutPattern = "%date [%-3thread] %-5level %logger - %message%newline";
    /// <summary>
    /// Used by PatternLayoutConfig.Short: the logger name padded to 20 characters, followed
    /// directly by the message.
    /// </summary>
    public const string ShortLayoutPattern = "%-20logger%message%newline";

    /// <summary>
    /// Runs once before LogSettings is first used, so the element-name delegates exist before
    /// FromXml parses anything. The appender and filter entries defer to factories that choose a
    /// subclass by type attribute; the others always build the same class.
    /// </summary>
    static LogSettings()
    {
      RegisterFactory("log4net", delegate(XmlElement n)
        {
          return new LogSettings();
        });
      RegisterFactory("appender", delegate(XmlElement n)
        {
          return AppenderConfig.AppenderFactory(n);
        });
      RegisterFactory("appender-ref", delegate(XmlElement n)
        {
          return new AppenderReferenceConfig();
        });
      RegisterFactory("filter", delegate(XmlElement n)
        {
          return FilterConfig.FilterFactory(n);
        });
      RegisterFactory("root", delegate(XmlElement n)
        {
          return new RootLoggerConfig();
        });
      RegisterFactory("logger", delegate(XmlElement n)
        {
          return new LoggerConfig();
        });
    }

    public static LogSettings FromXml(XmlElement element)
    {
      // A missing element yields a freshly built default configuration rather than null, so
      // callers always get a usable tree.
      if (element == null)
      {
        return Default;
      }

      // The cast only succeeds when ParseXml returns a LogSettings, which is the type registered
      // for the log4net element name.
      return (LogSettings)ParseXml(element);
    }

    /// <summary>
    /// Builds a new object on every read, so callers may change the result without affecting later
    /// defaults.
    /// </summary>
    public static LogSettings Default
    {
      get
      {
        // Appender order matters here: index 0 is the rolling file appender and index 2 the
        // coloured console appender, and the next two lines rely on that.
        LogSettings settings = new LogSettings() { Appenders = { RollingFileAppenderConfig.Default, EventLogAppenderConfig.Default, ColoredConsoleAppenderConfig.Default, TelnetAppenderConfig.Default }, RootLogger = RootLoggerConfig.Default };
        // The root logger references only the file and console appenders, by name. The event log
        // and telnet appenders are configured but receive nothing until a reference is added, for
        // example with SetAppenderReference(GetAppender<TelnetAppenderConfig>(), true).
        settings.RootLogger.SetAppenderReference(settings.Appenders[0], true);
        settings.RootLogger.SetAppenderReference(settings.Appenders[2], true);
        return settings;
      }
    }

    /// <summary>
    /// The lists start empty so AddSubNode can append to them while parsing. RootLogger stays null
    /// until a root element is read or the property is set.
    /// </summary>
    public LogSettings() : base("log4net")
    {
      Appenders = new List<AppenderConfig>();
      Loggers = new List<LoggerConfig>();
    }

    public List<AppenderConfig> Appenders
    {
      get;
      set;
    }

    public RootLoggerConfig RootLogger
    {
      get;
      set;
    }

    public List<LoggerConfig> Loggers
    {
      get;
      set;
    }

    /// <summary>
    /// Called for each parsed child. Appenders and loggers accumulate in document order, while a
    /// second root element replaces the first. RootLoggerConfig is tested before LoggerConfig
    /// because it derives from it and would otherwise land in Loggers.
    /// </summary>
    protected override void AddSubNode(XmlConfigNode value)
    {
      if (value is AppenderConfig)
      {
        Appenders.Add((AppenderConfig)value);
      }
      else if (value is RootLoggerConfig)
      {
        RootLogger = (RootLoggerConfig)value;
      }
      else if (value is LoggerConfig)
      {
        Loggers.Add((LoggerConfig)value);
      }
      else
      {
        base.AddSubNode(value);
      }
    }
    /// <summary>
    /// Returns the first appender whose runtime type is T or derives from T, or null when none
    /// matches. For a non-empty list, GetAppender&lt;AppenderConfig&gt;() therefore returns
    /// Appenders[0].
    /// </summary>
    public T GetAppender<T>() where T : AppenderConfig
    {
      foreach (AppenderConfig appender in Appenders)
      {
        if (appender is T)
        {
          return (T)appender;
        }
      }

      return default(T);
    }

    /// <summary>
    /// Calls base.AddSubNode because the override above would add each appender or logger back into
    /// the list being enumerated, and changing a List&lt;T&gt; during foreach throws
    /// InvalidOperationException. Output order is appenders, then root, then loggers.
    /// </summary>
    protected override void OnWriteXml()
    {
      foreach (AppenderConfig appender in Appenders)
      {
        base.AddSubNode(appender);
      }

      base.AddSubNode(RootLogger);

      foreach (LoggerConfig logger in Loggers)
      {
        base.AddSubNode(logger);
      }
    }

    /// <summary>
    /// WriteXml needs an owning XmlDocument to create nodes. The result becomes that document's
    /// root, so the returned element belongs to this new document and must be imported before it is
    /// inserted into another one.
    /// </summary>
    public XmlElement ToXml()
    {
      XmlDocument document = new XmlDocument();
      document.AppendChild(WriteXml(document));
      return document.FirstChild as XmlElement;
    }
  }


  /// <summary>
  /// Base class for all appenders and the fallback for unrecognised types. It holds the attributes,
  /// parameters and children shared by every appender.
  /// </summary>
  public class AppenderConfig : XmlConfigNode
  {
    /// <summary>
    /// Chooses the subclass by exact, case-sensitive match of the type attribute against each
    /// LogType constant. An element without type throws ArgumentException. An unknown type gets a
    /// plain AppenderConfig, which still captures its name, type, threshold, filters and layout.
    /// </summary>
    public static XmlConfigNode AppenderFactory(XmlElement element)
    {
      if (element.Attributes["type"] == null)
      {
        throw new ArgumentException("Invalid appender configuration, missing type field.");
      }

      switch (element.Attributes["type"].Value)
      {
        case RollingFileAppenderConfig.LogType:
          return new RollingFileAppenderConfig();
          case EventLogAppenderConfig.LogType:
          return new EventLogAppenderConfig();
        case ColoredConsoleAppenderConfig.LogType:
          return new ColoredConsoleAppenderConfig();
        case TelnetAppenderConfig.LogType:
          return new TelnetAppenderConfig();
      }

      return new AppenderConfig();
    }

    /// <summary>
    /// Runs the first time AppenderFactory or any appender constructor is reached, so the layout
    /// delegate is registered once an appender element is being handled.
    /// </summary>
    static AppenderConfig()
    {
      RegisterFactory("layout", delegate(XmlElement n)
        {
          return new PatternLayoutConfig();
        });
    }

    public AppenderConfig() : base("appender")
    {
      Filters = new List<FilterConfig>();
    }

    public string Name
    {
      get;
      set;
    }

    public string Type
    {
      get;
      set;
    }

    public string Threshold
    {
      get;
      set;
    }

    public PatternLayoutConfig Layout
    {
      get;
      set;
    }

    public List<FilterConfig> Filters
    {
      get;
      set;
    }

    /// <summary>
    /// Reads Threshold through LogLevelConverter; a null, unknown or NONE value reads as Debug. For
    /// example, Threshold WARN gives Warn, while setting Debug stores ALL, which reads back as
    /// Debug.
    /// </summary>
    public LogLevel ThresholdLevel
    {
      get
      {
        LogLevel? level = LogLevelConverter.FromString(Threshold);
        return level != null ? (LogLevel)level : LogLevel.Debug;
      }
      set
      {
        Threshold = LogLevelConverter.FromLogLevel(value);
      }
    }

    /// <summary>
    /// type is stored exactly as read, overwriting the LogType that subclass constructors preset;
    /// other attributes go to the base.
    /// </summary>
    protected override void AddAttribute(string name, string value)
    {
      if (name == "name")
      {
        Name = value;
      }
      else if (name == "type")
      {
        Type = value;
      }
      else
      {
        base.AddAttribute(name, value);
      }
    }

    protected override void AddParameter(string name, string value)
    {
      if (name == "threshold")
      {
        Threshold = value;
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    protected override void AddSubNode(XmlConfigNode value)
    {
      if (value is PatternLayoutConfig)
      {
        Layout = (PatternLayoutConfig)value;
      }
      else if (value is FilterConfig)
      {
        Filters.Add((FilterConfig)value);
      }
      else
      {
        base.AddSubNode(value);
      }
    }

    /// <summary>
    /// Only non-empty values are emitted, so an unset Name, Type or Threshold produces no empty
    /// attribute or parameter. Filters are added before the layout.
    /// </summary>
    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(Name))
      {
        base.AddAttribute("name", Name);
      }

      if (!String.IsNullOrEmpty(Type))
      {
        base.AddAttribute("type", Type);
      }

      if (!String.IsNullOrEmpty(Threshold))
      {
        base.AddParameter("threshold", Threshold);
      }

      foreach (FilterConfig filter in Filters)
      {
        base.AddSubNode(filter);
      }

      if (Layout != null)
      {
        base.AddSubNode(Layout);
      }
    }

  }

  public class RollingFileAppenderConfig : AppenderConfig
  {
    public const string LogType = "log4net.Appender.RollingFileAppender";

    /// <summary>
    /// Each read returns a new instance with its own layout object. MaxFileSize 10485760 is 10 ×
    /// 1024 × 1024 bytes.
    /// </summary>
    public static RollingFileAppenderConfig Default
    {
      get
      {
        return
          new RollingFileAppenderConfig
          {
            Name = "RollingFileAppender",
            Layout = PatternLayoutConfig.Default,
            Threshold = "INFO",
            File = "Logs\\WebTimeServer.log",
            MaxFileSize = 10485760,
            MaxSizeRollBackups = 10,
            CountDirection = -1,
            DatePattern = "yyyyMMdd",
            RollingStyle = "Composite",
            AppendToFile = true,
            StaticLogFileName = true
          };
      }
    }

    /// <summary>
    /// Presets Type so that an appender built in code writes the correct type attribute without the
    /// caller setting it.
    /// </summary>
    public RollingFileAppenderConfig()
    {
      Type = LogType;
    }

    public string File
    {
      get;
      set;
    }

    /// <summary>
    /// The nullable members mean "not configured": null is never written, so a parameter that was
    /// absent when read stays absent when written back.
    /// </summary>
    public long? MaxFileSize
    {
      get;
      set;
    }

    public int? MaxSizeRollBackups
    {
      get;
      set;
    }

    public int? CountDirection
    {
      get;
      set;
    }

    public string DatePattern
    {
      get;
      set;
    }

    public string RollingStyle
    {
      get;
      set;
    }

    public bool? AppendToFile
    {
      get;
      set;
    }

    public bool? StaticLogFileName
    {
      get;
      set;
    }

    /// <summary>
    /// Numeric and boolean parameters go through XmlConvert, so values must be in XML Schema form.
    /// For example, maxFileSize 10MB or appendToFile True throws FormatException rather than being
    /// stored.
    /// </summary>
    protected override void AddParameter(string name, string value)
    {
      if (name == "file")
      {
        File = value;
      }
      else if (name == "maxFileSize")
      {
        MaxFileSize = XmlConvert.ToInt64(value);
      }
      else if (name == "maxSizeRollBackups")
      {
        MaxSizeRollBackups = XmlConvert.ToInt32(value);
      }
      else if (name == "countDirection")
      {
        CountDirection = XmlConvert.ToInt32(value);
      }
      else if (name == "datePattern")
      {
        DatePattern = value;
      }
      else if (name == "rollingStyle")
      {
        RollingStyle = value;
      }
      else if (name == "appendToFile")
      {
        AppendToFile = XmlConvert.ToBoolean(value);
      }
      else if (name == "staticLogFileName")
      {
        StaticLogFileName = XmlConvert.ToBoolean(value);
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    /// <summary>
    /// Adds the rolling parameters before calling the base, so they come ahead of threshold,
    /// filters and layout.
    /// </summary>
    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(File))
      {
        base.AddParameter("file", File);
      }

      if (MaxFileSize != null)
      {
        base.AddParameter("maxFileSize", XmlConvert.ToString((long)MaxFileSize));
      }

      if (MaxSizeRollBackups != null)
      {
        base.AddParameter("maxSizeRollBackups", XmlConvert.ToString((int)MaxSizeRollBackups));
      }

      if (CountDirection != null)
      {
        base.AddParameter("countDirection", XmlConvert.ToString((int)CountDirection));
      }

      if (!String.IsNullOrEmpty(DatePattern))
      {
        base.AddParameter("datePattern", DatePattern);
      }

      if (!String.IsNullOrEmpty(RollingStyle))
      {
        base.AddParameter("rollingStyle", RollingStyle);
      }

      if (AppendToFile != null)
      {
        // XmlConvert writes booleans as lowercase true or false, which the reader above accepts
        // back.
        base.AddParameter("appendToFile", XmlConvert.ToString((bool)AppendToFile));
      }

      if (StaticLogFileName != null)
      {
        base.AddParameter("staticLogFileName", XmlConvert.ToString((bool)StaticLogFileName));
      }

      base.OnWriteXml();
    }
  }

  public class EventLogAppenderConfig : AppenderConfig
  {
    public const string LogType = "log4net.Appender.EventLogAppender";

    public static EventLogAppenderConfig Default
    {
      get
      {
        // Setting ThresholdLevel to Error stores the string ERROR through LogLevelConverter.
        return new EventLogAppenderConfig { Name = "EventLogAppender", ApplicationName = "webTime Server", Layout = PatternLayoutConfig.Default, ThresholdLevel = LogLevel.Error };
      }
    }

    public string ApplicationName
    {
      get;
      set;
    }

    public EventLogAppenderConfig()
    {
      Type = LogType;
    }

    protected override void AddParameter(string name, string value)
    {
      if (name == "applicationName")
      {
        ApplicationName = value;
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(ApplicationName))
      {
        base.AddParameter("applicationName", ApplicationName);
      }

      base.OnWriteXml();
    }
  }

  public class ColoredConsoleAppenderConfig : AppenderConfig
  {
    public const string LogType = "log4net.Appender.ColoredConsoleAppender";

    /// <summary>
    /// The mapping delegate is registered when this class is first touched, which includes
    /// AppenderFactory creating one for a coloured console type.
    /// </summary>
    static ColoredConsoleAppenderConfig()
    {
      RegisterFactory("mapping", delegate(XmlElement n)
        {
          return new MappingConfig();
        });
    }

    public static ColoredConsoleAppenderConfig Default
    {
      get
      {
        // Maps each level to a console colour; FATAL uses plain Red without HighIntensity. No
        // Threshold is set, so ThresholdLevel reads as Debug.
        return new ColoredConsoleAppenderConfig
        {
          Name = "ColoredConsoleAppender",
          Mappings =
          {
            new MappingConfig { Level = "DEBUG", ForeColor = "Green, HighIntensity" },
            new MappingConfig { Level = "INFO", ForeColor = "White, HighIntensity" },
            new MappingConfig { Level = "WARN", ForeColor = "Yellow, HighIntensity" },
            new MappingConfig { Level = "ERROR", ForeColor = "Red, HighIntensity" },
            new MappingConfig { Level = "FATAL", ForeColor = "Red" },
          },
          Layout = PatternLayoutConfig.Default
        };
      }
    }

    public List<MappingConfig> Mappings
    {
      get;
      set;
    }

    public ColoredConsoleAppenderConfig()
    {
      Type = LogType;
      Mappings = new List<MappingConfig>();
    }

    /// <summary>
    /// Mappings are collected in document order. Anything else, such as a layout or a filter, falls
    /// through to AppenderConfig.
    /// </summary>
    protected override void AddSubNode(XmlConfigNode value)
    {
      if (value is MappingConfig)
      {
        Mappings.Add((MappingConfig)value);
      }
      else
      {
        base.AddSubNode(value);
      }
    }

    /// <summary>
    /// Mappings are added before the base call, so they come ahead of threshold, filters and
    /// layout.
    /// </summary>
    protected override void OnWriteXml()
    {
      foreach (MappingConfig mapping in Mappings)
      {
        base.AddSubNode(mapping);
      }

      base.OnWriteXml();
    }

    /// <summary>
    /// A single level-to-colour entry. Colour strings are kept verbatim, such as "Yellow,
    /// HighIntensity".
    /// </summary>
    public class MappingConfig : XmlConfigNode
    {
      public string Level
      {
        get;
        set;
      }

      public string ForeColor
      {
        get;
        set;
      }

      public string BackColor
      {
        get;
        set;
      }

      public MappingConfig()
        : base("mapping")
      {
      }

      /// <summary>
      /// Only level, foreColor and backColor are kept. Other parameters are not passed to the base,
      /// so they do not reappear on write.
      /// </summary>
      protected override void AddParameter(string name, string value)
      {
        if (name == "level")
        {
          Level = value;
        }
        else if (name == "foreColor")
        {
          ForeColor = value;
        }
        else if (name == "backColor")
        {
          BackColor = value;
        }
      }

      protected override void OnWriteXml()
      {
        if (!String.IsNullOrEmpty(Level))
        {
          base.AddParameter("level", Level);
        }

        if (!String.IsNullOrEmpty(ForeColor))
        {
          base.AddParameter("foreColor", ForeColor);
        }

        if (!String.IsNullOrEmpty(BackColor))
        {
          base.AddParameter("backColor", BackColor);
        }
      }
    }
  }

  public class TelnetAppenderConfig : AppenderConfig
  {
    public const string LogType = "log4net.Appender.TelnetAppender";

    public static TelnetAppenderConfig Default
    {
      get
      {
        // Builds a fresh telnet appender on port 10005 with the default layout and no threshold.
        return new TelnetAppenderConfig
        {
          Name = "TelnetAppender",
          Layout = PatternLayoutConfig.Default,
          Port = 10005
        };
      }
    }

    public int? Port
    {
      get;
      set;
    }

    public TelnetAppenderConfig()
    {
      Type = LogType;
    }

    /// <summary>
    /// A port value that is not an integer makes XmlConvert throw FormatException.
    /// </summary>
    protected override void AddParameter(string name, string value)
    {
      if (name == "port")
      {
        Port = XmlConvert.ToInt32(value);
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    protected override void OnWriteXml()
    {
      if (Port != null)
      {
        base.AddParameter("port", XmlConvert.ToString((int)Port));
      }

      base.OnWriteXml();
    }
  }

  /// <summary>
  /// Base filter and fallback for unrecognised filter types. It adds no properties of its own, so
  /// any parameters are left to XmlConfigNode.
  /// </summary>
  public class FilterConfig : XmlConfigNode
  {
    public FilterConfig()
      : base("filter")
    {
    }

    /// <summary>
    /// Follows the same scheme as AppenderFactory: a missing type throws ArgumentException, and
    /// only LevelRangeFilter gets a dedicated class.
    /// </summary>
    public static XmlConfigNode FilterFactory(XmlElement element)
    {
      if (element.Attributes["type"] == null)
      {
        throw new ArgumentException("Invalid filter configuration, missing type field.");
      }

      switch (element.Attributes["type"].Value)
      {
        case LevelRangeFilterConfig.LogType:
          return new LevelRangeFilterConfig();
      }

      return new FilterConfig();
    }
  }

  public class LevelRangeFilterConfig : FilterConfig
  {
    public const string LogType = "log4net.Filter.LevelRangeFilter";

    public LevelRangeFilterConfig()
    {
      // log4net's default, so a filter read without acceptOnMatch is written back without it.
      AcceptOnMatch = true;
    }

    public string LevelMin
    {
      get;
      set;
    }

    public string LevelMax
    {
      get;
      set;
    }

    public bool AcceptOnMatch
    {
      get;
      set;
    }

    /// <summary>
    /// acceptOnMatch must be true, false, 1 or 0. Other parameters are dropped and not passed to
    /// the base.
    /// </summary>
    protected override void AddParameter(string name, string value)
    {
      if (name == "levelMin")
      {
        LevelMin = value;
      }
      else if (name == "levelMax")
      {
        LevelMax = value;
      }
      else if (name == "acceptOnMatch")
      {
        AcceptOnMatch = XmlConvert.ToBoolean(value);
      }
    }

    /// <summary>
    /// acceptOnMatch is only written when false, because log4net treats a missing value as true.
    /// </summary>
    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(LevelMin))
      {
        base.AddParameter("levelMin", LevelMin);
      }

      if (!String.IsNullOrEmpty(LevelMax))
      {
        base.AddParameter("levelMax", LevelMax);
      }

      if (!AcceptOnMatch)
      {
        base.AddParameter("acceptOnMatch", XmlConvert.ToString(AcceptOnMatch));
      }

      base.OnWriteXml();
    }
  }

  /// <summary>
  /// Holds a layout's type attribute and its conversion pattern.
  /// </summary>
  public class PatternLayoutConfig : XmlConfigNode
  {
    public const string LayoutType = "log4net.Layout.PatternLayout";

    /// <summary>
    /// Returns a new instance on every read, so appenders given PatternLayoutConfig.Default do not
    /// share one layout and cannot change each other's.
    /// </summary>
    public static PatternLayoutConfig Default
    {
      get
      {
        return new PatternLayoutConfig
        {
          Type = LayoutType,
          ConversionPattern = LogSettings.DefaultLayoutPattern,
        };
      }
    }

    /// <summary>
    /// Same shape as Default but using ShortLayoutPattern, with a fresh instance per read.
    /// </summary>
    public static PatternLayoutConfig Short
    {
      get
      {
        return new PatternLayoutConfig
        {
          Type = LayoutType,
          ConversionPattern = LogSettings.ShortLayoutPattern,
        };
      }
    }

    public string ConversionPattern
    {
      get;
      set;
    }

    public string Type
    {
      get;
      set;
    }

    public PatternLayoutConfig()
      : base("layout")
    {
    }

    protected override void AddAttribute(string name, string value)
    {
      if (name == "type")
      {
        Type = value;
      }
      else
      {
        base.AddAttribute(name, value);
      }
    }

    protected override void AddParameter(string name, string value)
    {
      if (name == "conversionPattern")
      {
        ConversionPattern = value;
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    /// <summary>
    /// type is emitted as an attribute and the pattern as a parameter, matching how AddAttribute
    /// and AddParameter read them.
    /// </summary>
    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(Type))
      {
        base.AddAttribute("type", Type);
      }

      if (!String.IsNullOrEmpty(ConversionPattern))
      {
        base.AddParameter("conversionPattern", ConversionPattern);
      }
    }
  }

  /// <summary>
  /// Links a logger to an appender by the appender's Name, not by object reference. Renaming an
  /// appender leaves existing references pointing at the old name.
  /// </summary>
  public class AppenderReferenceConfig : XmlConfigNode
  {
    public string Ref
    {
      get;
      set;
    }

    public AppenderReferenceConfig()
      : base("appender-ref")
    {
    }

    protected override void AddAttribute(string name, string value)
    {
      if (name == "ref")
      {
        Ref = value;
      }
      else
      {
        base.AddAttribute(name, value);
      }
    }

    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(Ref))
      {
        base.AddAttribute("ref", Ref);
      }
    }
  }

  /// <summary>
  /// A named logger. References and Level are the only members it captures, and RootLoggerConfig
  /// reuses all of it under the root element name.
  /// </summary>
  public class LoggerConfig : XmlConfigNode
  {
    public List<AppenderReferenceConfig> References
    {
      get;
      set;
    }

    public string Level
    {
      get;
      set;
    }

    public LoggerConfig()
      : this("logger")
    {
    }

    /// <summary>
    /// Lets a subclass choose its element name while still getting an empty References list.
    /// </summary>
    protected LoggerConfig(string nodeName)
      : base(nodeName)
    {
      References = new List<AppenderReferenceConfig>();
    }

    /// <summary>
    /// Typed view of Level. Reading gives null for a null, unknown or NONE level. Setting null
    /// clears Level so no level parameter is written, and setting Debug stores ALL.
    /// </summary>
    public LogLevel? LogLevel
    {
      get
      {
        return LogLevelConverter.FromString(Level);
      }
      set
      {
        Level = value != null ? LogLevelConverter.FromLogLevel(value.Value) : null;
      }
    }

    protected override void AddParameter(string name, string value)
    {
      if (name == "level")
      {
        Level = value;
      }
      else
      {
        base.AddParameter(name, value);
      }
    }

    protected override void AddSubNode(XmlConfigNode value)
    {
      if (value is AppenderReferenceConfig)
      {
        References.Add((AppenderReferenceConfig)value);
      }
      else
      {
        base.AddSubNode(value);
      }
    }

    /// <summary>
    /// Enabling adds one reference named after the appender only when none exists, so repeated
    /// calls never duplicate it. Disabling removes every reference with that name.
    /// </summary>
    public void SetAppenderReference(AppenderConfig appender, bool enabled)
    {
      if (enabled)
      {
        if (!HasAppender(appender))
        {
          References.Add(new AppenderReferenceConfig() { Ref = appender.Name });
        }
      }
      else
      {
        References.RemoveAll(r => r.Ref == appender.Name);
      }
    }

    /// <summary>
    /// Compares names only, so two distinct appenders with the same Name count as the same
    /// appender.
    /// </summary>
    public bool HasAppender(AppenderConfig appender)
    {
      return References.Exists(r => r.Ref == appender.Name);
    }

    /// <summary>
    /// Adds Level first, then the references, and calls the base last.
    /// </summary>
    protected override void OnWriteXml()
    {
      if (!String.IsNullOrEmpty(Level))
      {
        base.AddParameter("level", Level);
      }

      foreach (AppenderReferenceConfig reference in References)
      {
        base.AddSubNode(reference);
      }

      base.OnWriteXml();
    }
  }

  public class RootLoggerConfig : LoggerConfig
  {
    /// <summary>
    /// A fresh root logger at level ALL with no references; LogSettings.Default adds them.
    /// </summary>
    public static RootLoggerConfig Default
    {
      get
      {
        return new RootLoggerConfig
        {
          Level = "ALL",
        };
      }
    }

    public RootLoggerConfig()
      : base("root")
    {
    }
  }

  /// <summary>
  /// Converts between log4net level names and LogLevel. The mapping loses information in both
  /// directions.
  /// </summary>
  public static class LogLevelConverter
  {
    /// <summary>
    /// Matching is exact and case-sensitive, so "warn" returns null. DEBUG and ALL both become
    /// Debug, and NONE cannot be told apart from an unknown string.
    /// </summary>
    public static LogLevel? FromString(string level)
    {
      switch (level)
      {
        case "FATAL": return LogLevel.Fatal;
        case "ERROR": return LogLevel.Error;
        case "WARN": return LogLevel.Warn;
        case "INFO": return LogLevel.Info;
        case "DEBUG": return LogLevel.Debug;
        case "ALL": return LogLevel.Debug;
        case "NONE": return null;
        default: return null; 
      }
    }

    /// <summary>
    /// Debug is written as ALL, so a DEBUG string that is read and written back becomes ALL. Any
    /// LogLevel value outside the five cases keeps the initial NONE.
    /// </summary>
    public static string FromLogLevel(LogLevel level)
    {
      string value = "NONE";
      switch (level)
      {
        case LogLevel.Fatal: value = "FATAL"; break;
        case LogLevel.Error: value = "ERROR"; break;
        case LogLevel.Warn: value = "WARN"; break;
        case LogLevel.Info: value = "INFO"; break;
        case LogLevel.Debug: value = "ALL"; break;
      }
      return value;
    }
  }
}
