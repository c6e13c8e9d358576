/*
 * Runs a state machine whose states are named, indexed entries, each with an optional handler and
 * an ordered list of transitions. It can write that table to yEd-style GraphML and rebuild it from
 * such a file by binding the names in the labels to methods of a given object. A state is created
 * the first time its name is mentioned, whether in registration, in a transition factory or as the
 * start state, so its index in the list never changes. Each HandleEvent call first picks a
 * transition by the event's type, then runs handlers and follows context-based transitions until
 * none match, with one context object shared by all states and calls. SetStartState must be called
 * before the first event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ZenvoVo
{
    /// <summary>
    /// C is created once in the constructor and reused by every HandleEvent call; after each call
    /// only Result and Error are reset, so Event keeps the last event.
    /// </summary>
    class StateMachine<C> where C : MachineContext, new()
    {
        private C context;

        // exception types that may be named in exception transitions
        private static Type[] wellKnownExceptionTypes = new Type[] {
          typeof(System.Exception),
          typeof(System.UnauthorizedAccessException), 
          typeof(System.Security.Authentication.InvalidCredentialException),
          typeof(System.Net.Sockets.SocketException),
          typeof(OperationAbortedException),
          typeof(System.TimeoutException)
        };

        /// <summary>
        /// Deserialise a state machine from XML (GraphML + yEd extensions) where states are bound to methods by name.
        /// </summary>
        public static StateMachine<C> Deserialize(XmlReader reader, object handlerObject) {
          // The fresh machine has no states, so every state comes from the document; the caller
          // still has to set the start state.
          StateMachine<C> result = new StateMachine<C>();
          result.DeserializeInternal(reader, handlerObject);
          return result;
        }

        /// <summary>
        /// There is one entry per state name, and its index in states is what transitions store;
        /// Transitions is never null because EnsureState starts it as an empty array.
        /// </summary>
        class StateDescription
        {
            public string StateName;
            public ExecuteStateHandler Handler;
            public Transition[] Transitions;

            public override string ToString() {
                return StateName;
            }
        }

        /// <summary>
        /// Entries are only ever appended, so an index returned by EnsureState stays valid for the
        /// machine's lifetime.
        /// </summary>
        private List<StateDescription> states = new List<StateDescription>();

        /// <summary>
        /// Maps each state name to its index in states, with the dictionary's default
        /// case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, int> stateNames = new Dictionary<string, int>();

        /// <summary>
        /// This stays null until SetStartState runs, and HandleEvent reads it without a check.
        /// </summary>
        private StateDescription currentState;

        public StateMachine() {
            context = new C();
        }

        internal delegate void ExecuteStateHandler(C context);
        /// <summary>
        /// Shorthand for a state with a single default transition, so after its handler runs the
        /// machine always moves on to nextState.
        /// </summary>
        public void RegisterTransitionalState(string state, ExecuteStateHandler stateHandler, string nextState) {
            RegisterState(state, stateHandler, NewDefaultTransition(nextState));
        }

        /// <summary>
        /// Replaces any handler and transitions the state already had; transitions are tried in the
        /// order given here, whereas deserialization sorts them by priority.
        /// </summary>
        public void RegisterState(string state, ExecuteStateHandler stateHandler, params Transition[] transitions) {
            var stateDesc = states[EnsureState(state)];
            stateDesc.Handler = stateHandler;
            stateDesc.Transitions = transitions;
        }
        /// <summary>
        /// Each factory registers the target state by name first, so a transition may point at a
        /// state that has not been registered yet.
        /// </summary>
        public Transition NewDefaultTransition(string nextState) {
            return new DefaultContextTransition(EnsureState(nextState));
        }
        public Transition NewExceptionTransition(string nextState, params Type[] exceptionTypes) {
            return new ExceptionTransition(EnsureState(nextState), exceptionTypes);
        }
        /// <summary>
        /// Used by custom transitions after a handler has run; returning true follows the
        /// transition.
        /// </summary>
        public delegate bool ContextFilter(C context);
        public Transition NewCustomTransition(string nextState, ContextFilter filter) {
            return new CustomContextTransition(EnsureState(nextState), filter);
        }
        public Transition NewEventTransition(string nextState, Type eventType) {
            return new EventTransition(EnsureState(nextState), eventType);
        }

        /// <summary>
        /// Returns the index of the named state and adds an empty state with no handler when the
        /// name is new; e.g. with A and B known, EnsureState("C") appends C and returns 2, and a
        /// second call returns 2 again.
        /// </summary>
        private int EnsureState(string name) {
            int id;
            if (false == stateNames.TryGetValue(name, out id)) {
                var state = new StateDescription() { StateName = name };
                state.Transitions = new Transition[0];
                states.Add(state);
                id = states.Count - 1;
                stateNames[name] = id;
            }
            return id;
        }

        /// <summary>
        /// A transition tests either the incoming event or the context after a handler has run; the
        /// base answers false to both, so a subclass matches only in the phase it overrides.
        /// CompareTo orders transitions by Priority, lowest first.
        /// </summary>
        internal abstract class Transition : IComparable<Transition>
        {
            private int nextStateIndex;

            protected Transition(int nextStateIndex) {
                this.nextStateIndex = nextStateIndex;
            }

            public int NextStateIndex {
                get { return nextStateIndex; }
            }

            public virtual bool TryMatchEvent(object @event) {
                return false;
            }

            public virtual bool TryMatchContext(C context) {
                return false;
            }

            protected abstract int Priority { get; }

            public int CompareTo(Transition other) {
                return Priority.CompareTo(other.Priority);
            }
        }

        /// <summary>
        /// Matches any context, so once reached it keeps the chain moving; its Priority of 100
        /// sorts it after every other kind, which makes it the fallback.
        /// </summary>
        internal class DefaultContextTransition : Transition
        {
            internal DefaultContextTransition(int nextStateIndex) : base(nextStateIndex) { }
            public override bool TryMatchContext(C context) {
                return true;
            }
            public override string ToString() {
                // DeserializeInternal reads this empty label back as a default transition.
                return string.Empty;
            }
            protected override int Priority {
                get { return 100; }
            }
        }

        internal class ExceptionTransition : Transition
        {
            private Type[] exceptionTypes;

            internal ExceptionTransition(int nextStateIndex, params Type[] exceptionTypes) : base(nextStateIndex) {
                this.exceptionTypes = exceptionTypes;
            }

            /// <summary>
            /// Unwraps nested StateException wrappers to reach the innermost cause, then matches
            /// when any listed type is that type or a base of it; e.g. a StateException wrapping a
            /// SocketException matches a list holding SocketException or Exception.
            /// </summary>
            public override bool TryMatchContext(C context) {
                if (context.Error != null) {
                    var ex = context.Error;
                    while (ex is StateException && ex.InnerException != null) {
                        ex = ex.InnerException;
                    }
                    var exType = ex.GetType();
                    foreach (var t in exceptionTypes) {
                        if (t.IsAssignableFrom(exType)) {
                            return true;
                        }
                    }
                }
                return false;
            }

            public override string ToString() {
                StringBuilder result = new StringBuilder();
                result.Append("Exception(");
                for (int t = 0; t < exceptionTypes.Length; ++t) {
                    // Types are joined with a comma and a line break, which
                    // ResolveExceptionTypeNames splits again on commas and whitespace.
                    result.Append((t > 0 ? ",\r\n" : string.Empty) + exceptionTypes[t].Name);
                }
                result.Append(")");
                return result.ToString();
            }

            protected override int Priority {
                get {
                    // Exactly [Exception] gets 10 and anything else gets 0, so after sorting,
                    // specific exception edges are tried before a catch-all one; e.g. edges for
                    // TimeoutException, Exception and a default are tried in that order (0, 10,
                    // 100).
                    return (exceptionTypes.Length != 1 || exceptionTypes[0] != typeof(Exception)) ? 0 : 10;
                }
            }
        }

        internal class CustomContextTransition : Transition
        {
            private ContextFilter contextFilter;

            public CustomContextTransition(int nextStateIndex, ContextFilter contextFilter)
                : base(nextStateIndex) {
                this.contextFilter = contextFilter;
            }

            public override bool TryMatchContext(C context) {
                // A null filter, which BindMethod returns for an empty or "none" name, never
                // matches.
                return contextFilter != null && contextFilter(context);
            }

            public override string ToString() {
                // The method name round-trips, because DeserializeInternal binds the text inside
                // the parentheses back to a method of the handler object.
                return "Custom(" + contextFilter.Method.Name + ")";
            }

            protected override int Priority {
                get { return 50; }
            }
        }
        internal class EventTransition : Transition
        {
            private Type eventType;
            public EventTransition(int nextStateIndex, Type eventType) : base(nextStateIndex) {
                this.eventType = eventType;
            }

            /// <summary>
            /// Never matches a null event; otherwise it matches when the event's runtime type is
            /// eventType or derives from it.
            /// </summary>
            public override bool TryMatchEvent(object @event) {
                if (@event != null && eventType.IsAssignableFrom(@event.GetType())) {
                    return true;
                }
                return false;
            }

            public override string ToString() {
                return "Event(" + eventType.Name + ")";
            }

            protected override int Priority {
                // Because event edges only answer TryMatchEvent, this value matters only for their
                // order relative to other event edges in the first phase of HandleEvent.
                get { return 90; }
            }
        }

        public C Context {
            get { return context; }
        }
        /// <summary>
        /// An unknown name creates a new empty state and starts there.
        /// </summary>
        public void SetStartState(string state) {
            currentState = states[EnsureState(state)];
        }
        /// <summary>
        /// Phase one takes the first transition whose TryMatchEvent accepts the event; if none
        /// does, the state is left unchanged and a StateException wrapping a TransitionException is
        /// thrown. Phase two runs the handler of each state entered, including the last, and
        /// follows the first transition whose TryMatchContext accepts the context. It repeats until
        /// a state has no such transition, for example one with only event edges.
        /// </summary>
        public object HandleEvent(object @event) {
            try {
                context.Event = @event;
                bool found = false;
                foreach (var transition in currentState.Transitions) {
                    if (transition.TryMatchEvent(@event)) {
                        currentState = states[transition.NextStateIndex];
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    throw new StateException(new TransitionException(string.Format(
                      "No transition from state {0} handles event {1}.", currentState, @event)));
                }
                do {
                    try {
                        if (currentState.Handler != null) {
                            currentState.Handler(context);
                        }
                    }
                    catch (Exception ex) {
                        // The exception is stored instead of thrown so that exception transitions
                        // can route it; Error is cleared only in the finally block, so later
                        // states in the same chain still see it.
                        context.Error = ex;
                    }
                    found = false;
                    foreach (var transition in currentState.Transitions) {
                        if (transition.TryMatchContext(context)) {
                            currentState = states[transition.NextStateIndex];
                            found = true;
                            break;
                        }
                    }
                } while (found);
                // Any error raised during the chain, whether an exception transition routed it or
                // not, is rethrown once the chain stops, with currentState already at the final
                // state.
                if (context.Error != null) {
                    throw context.Error;
                }
                return context.Result;
            }
            finally {
                // context is reset, no matter what happened
                context.Result = null;
                context.Error = null;
            }
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Writes each state as a node whose id is the state name and each transition as a directed
        /// edge labelled with its ToString. The two key elements declare d0 and d1 as yEd node and
        /// edge graphics, and the data elements refer to them; DeserializeInternal parses these
        /// label shapes back.
        /// </summary>
        public void Serialize(XmlWriter writer) {
            const string defaultNamespace = "http://graphml.graphdrawing.org/xmlns";
            const string shapeNamespace = "http://www.yworks.com/xml/graphml";
            writer.WriteStartDocument();
            writer.WriteStartElement("graphml");
            writer.WriteAttributeString("xmlns", null, null, defaultNamespace);
            writer.WriteAttributeString("xmlns", "y", null, shapeNamespace);
            writer.WriteStartElement("key");
            writer.WriteAttributeString("for", "node");
            writer.WriteAttributeString("id", "d0");
            writer.WriteAttributeString("yfiles.type", "nodegraphics");
            writer.WriteEndElement();
            writer.WriteStartElement("key");
            writer.WriteAttributeString("for", "edge");
            writer.WriteAttributeString("id", "d1");
            writer.WriteAttributeString("yfiles.type", "edgegraphics");
            writer.WriteEndElement();
            writer.WriteStartElement("graph");
            // For this generic class the graph id is the type's name, e.g. "StateMachine`1".
            writer.WriteAttributeString("id", GetType().Name);
            writer.WriteAttributeString("edgedefault", "directed");
            foreach (var state in states) {
                writer.WriteStartElement("node");
                writer.WriteAttributeString("id", state.ToString());
                writer.WriteStartElement("data");
                writer.WriteAttributeString("key", "d0");
                writer.WriteStartElement("ShapeNode", shapeNamespace);
                writer.WriteStartElement("NodeLabel", shapeNamespace);
                // E.g. a state Idle bound to OnIdle gets the label "Idle", a line break and
                // "[OnIdle]"; a state with no handler gets "[none]", which BindMethod maps back to
                // null.
                writer.WriteString(state.ToString() + Environment.NewLine
                  + "[" + (state.Handler != null ? state.Handler.Method.Name : "none") + "]");
                writer.WriteEndElement();
                writer.WriteStartElement("Geometry", shapeNamespace);
                // Every node gets the same 240 by 35 box, and no positions are written.
                writer.WriteAttributeString("height", "35.0");
                writer.WriteAttributeString("width", "240.0");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                foreach (var transition in state.Transitions) {
                    writer.WriteStartElement("edge");
                    writer.WriteAttributeString("source", state.ToString());
                    writer.WriteAttributeString("target", states[transition.NextStateIndex].ToString());
                    writer.WriteStartElement("data");
                    writer.WriteAttributeString("key", "d1");
                    writer.WriteStartElement("PolyLineEdge", shapeNamespace);
                    writer.WriteStartElement("EdgeLabel", shapeNamespace);
                    writer.WriteString(transition.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("Arrows", shapeNamespace);
                    writer.WriteAttributeString("source", "none");
                    writer.WriteAttributeString("target", "delta");
                    writer.WriteEndElement();
                    writer.WriteStartElement("BendStyle", shapeNamespace);
                    writer.WriteAttributeString("smoothed", "true");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Internal deserialization, that rebuilds all states and their transitions from the document.
        /// </summary>
        /// <param name="reader">reader that points to the XML source</param>
        void DeserializeInternal(XmlReader reader, object handlerObject) {
            // The whole document is loaded so that XPath can find edges and target nodes from
            // anywhere in it.
            var doc = new XmlDocument();
            doc.Load(reader);
            var ns = new XmlNamespaceManager(doc.NameTable);
            // The document's own default namespace, so "//g:node" finds the nodes both of the
            // shipped GraphML (".../xmlns/graphml") and of the output of Serialize (".../xmlns").
            ns.AddNamespace("g", doc.DocumentElement.NamespaceURI);
            ns.AddNamespace("y", "http://www.yworks.com/xml/graphml");
            // load states
            foreach (XmlNode node in doc.SelectNodes("//g:node", ns)) {
                // The id identifies the node within the graph, while the state name comes from the
                // first word of the label, so ids and state names may differ.
                string id = node.SelectSingleNode("@id", ns).InnerText;
                string label = node.SelectSingleNode("descendant::y:NodeLabel", ns).InnerText;
                // \w+ takes the first run of letters, digits or underscores, so the label "Idle",
                // line break, "[OnIdle]" yields state Idle and, through the lookaround pattern,
                // handler OnIdle; with no brackets the handler name is empty and BindMethod
                // returns null.
                var state = states[EnsureState(Regex.Match(label, @"\w+").Value)];
                state.Handler = BindMethod<ExecuteStateHandler>(handlerObject, Regex.Match(label, @"(?<=\[)[\w_]+(?=\])").Value);
                // load transitions originating from this node
                var transitions = new List<Transition>();
                // Target states are created through EnsureState as edges name them, possibly
                // before their own node has been read; their handler and transitions are filled in
                // when the loop reaches that node.
                foreach (XmlNode targetNode in doc.SelectNodes(string.Format("//g:edge[@source = '{0}']", id), ns)) {
                    string targetId = targetNode.SelectSingleNode("@target", ns).InnerText;
                    // The target's state name is read from its node label rather than its id, the
                    // same way the node loop names states.
                    string targetLabel = doc.SelectSingleNode(string.Format("//g:node[@id = '{0}']//y:NodeLabel", targetId), ns).InnerText;
                    string targetState = Regex.Match(targetLabel, @"\w+").Value;
                    var label2 = targetNode.SelectSingleNode("descendant::y:EdgeLabel", ns);
                    // A missing or empty edge label means a default transition, which matches what
                    // DefaultContextTransition.ToString writes.
                    if (label2 == null || string.IsNullOrEmpty(label2.InnerText)) {
                        transitions.Add(NewDefaultTransition(targetState));
                    } else {
                        string description = Regex.Match(label2.InnerText, @"\w+").Value;
                        // A lazy match between the first "(" and the next ")", with Singleline so
                        // that a multi-line exception list is captured whole; e.g.
                        // "Exception(TimeoutException,\r\nSocketException)" gives description
                        // Exception and the two type names.
                        string typeNames = Regex.Match(label2.InnerText, @"(?<=\().*?(?=\))", RegexOptions.Singleline).Value;
                        switch (description) {
                            case "Exception":
                                transitions.Add(NewExceptionTransition(targetState, ResolveExceptionTypeNames(typeNames)));
                                break;
                            case "Event":
                                transitions.Add(NewEventTransition(targetState, ResolveEventTypeName(handlerObject, typeNames)));
                                break;
                            case "Custom":
                                transitions.Add(NewCustomTransition(targetState, BindMethod<ContextFilter>(handlerObject, typeNames)));
                                break;
                            default:
                                throw new ArgumentException(string.Format("Unknown transition type {0}.", description));
                        }
                    }
                }
                // Sorting by Priority sets the order in which HandleEvent tries the transitions;
                // List.Sort is not stable, so edges of equal priority have no guaranteed order.
                transitions.Sort();
                // This replaces whatever transitions the state had, so each node's outgoing edges
                // fully define it.
                state.Transitions = transitions.ToArray();
            }
        }

        /// <summary>
        /// Looks for a nested type with the given simple name, public or not, on the handler
        /// object's class and then on each base class below object; the first hit wins, and no hit
        /// throws ArgumentException.
        /// </summary>
        private Type ResolveEventTypeName(object handlerObject, string typeName) {
            var hoType = handlerObject.GetType();
            Type evType = null;
            do {
                // look for nested types of the handler object or its base types
                evType = hoType.GetNestedType(typeName, BindingFlags.NonPublic | BindingFlags.Public);
                if (evType != null) {
                    break;
                }
                hoType = hoType.BaseType;
            } while (hoType != typeof(object));
            if (evType == null) {
                throw new ArgumentException(string.Format("Unknown event type {0}.", typeName));
            }
            return evType;
        }

        /// <summary>
        /// Splits on commas and whitespace, ignores empty pieces from leading or trailing
        /// separators, and accepts only names in wellKnownExceptionTypes; an empty list yields an
        /// empty array, which gives a transition that never matches.
        /// </summary>
        private static Type[] ResolveExceptionTypeNames(string typeNames) {
            var result = new List<Type>();
            foreach (var typeName in Regex.Split(typeNames, @"[\r\n\s,]+")) {
                if (!string.IsNullOrEmpty(typeName)) {
                    bool found = false;
                    foreach (Type type in wellKnownExceptionTypes) {
                        if (type.Name == typeName) {
                            result.Add(type);
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        throw new ArgumentException(
                          string.Format("The exception type {0} is not well known.", typeName));
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns null for an empty name or any casing of "none". Otherwise it searches the
        /// handler object's class and its bases below object for a method of that name taking
        /// exactly one C parameter, static or instance, of any visibility. The return type is not
        /// checked here and is left to Delegate.CreateDelegate.
        /// </summary>
        private static D BindMethod<D>(object handlerObject, string handlerName) where D : class {
            if (!string.IsNullOrEmpty(handlerName) && string.Compare(handlerName, "none", true) != 0) {
                Type hoType = handlerObject.GetType();
                MethodInfo mi = null;
                do {
                    mi = hoType.GetMethod(handlerName, BindingFlags.Static | BindingFlags.Instance |
                      BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(C) }, null);
                    if (mi != null) {
                        break;
                    }
                    hoType = hoType.BaseType;
                } while (hoType != typeof(object));
                if (mi == null) {
                    throw new ArgumentException(string.Format("Unable to find the method {0}.", handlerName));
                }
                // The cast goes through object because C# does not allow a direct cast from
                // Delegate to a type parameter constrained only to class.
                return (D)(object)Delegate.CreateDelegate(typeof(D), handlerObject, mi);
            }
            return null;
        }
        #endregion
    }
}
