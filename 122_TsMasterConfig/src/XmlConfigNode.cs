/*
 * Builds a tree of configuration nodes from XML elements, using factories registered per element
 * name, and writes such a tree back to XML. ParseXml picks the factory for the element name,
 * copies the attributes, turns parameter-like children into name/value parameters and recurses
 * into children that have a registered factory. WriteXml calls the OnWriteXml hook, emits
 * attributes and parameters in sorted key order and then sub-nodes in insertion order, and
 * afterwards restores the node's collections. The factory registry is static and shared by every
 * node, so factories must be registered before parsing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TsMasterConfig
{
    /// <summary>
    /// Delegate that parses an xml node and returnes a configuration node object that represents it.
    /// </summary>
    public delegate XmlConfigNode XmlConfigNodeFactory(XmlElement element);

    public abstract class XmlConfigNode
    {
        #region Fields

        /// <summary>
        /// Registering a name a second time replaces the earlier factory.
        /// </summary>
        static Dictionary<string, XmlConfigNodeFactory> knownParsers = new Dictionary<string, XmlConfigNodeFactory>();

        /// <summary>
        /// The three collections stay null until their first Add call, which is why WriteXml checks
        /// each one for null.
        /// </summary>
        protected string nodeName;
        protected Dictionary<string, string> attributes;
        protected Dictionary<string, string> parameters;
        protected List<XmlConfigNode> subNodes; 
        #endregion


        #region Static methods

        /// <summary>
        /// Registers a constructor that can parse an xml node and returns a configuration node that represents it.
        /// </summary>
        public static void RegisterFactory(string nodeName, XmlConfigNodeFactory parser)
        {
            knownParsers[nodeName] = parser;
        }

        /// <summary>
        /// Parses an xml node
        /// </summary>
        public static XmlConfigNode ParseXml(XmlElement element)
        {
            // Only the element passed in throws here; unknown children are either kept as
            // parameters or dropped.
            if (!knownParsers.ContainsKey(element.Name))
            {
                throw new ArgumentException("Unknown configuration node type");
            }

            XmlConfigNode currentNode = knownParsers[element.Name](element);
            // Overwrites whatever name the factory passed to the constructor, so the element name
            // always wins.
            currentNode.nodeName = element.Name;
            foreach (XmlAttribute att in element.Attributes)
            {
                currentNode.AddAttribute(att.Name, att.Value);
            }

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement childElement = node as XmlElement;
                    // A param element is kept only when it has both name and value; for example,
                    // <param name="a" value="1"/> gives parameters["a"] = "1". A later duplicate
                    // name overwrites the earlier one.
                    if (childElement.Name == "param")
                    {
                        if (childElement.Attributes["name"] != null && childElement.Attributes["value"] != null)
                        {
                            currentNode.AddParameter(childElement.Attributes["name"].Value,
                                childElement.Attributes["value"].Value);
                        }
                    }
                    else if (knownParsers.ContainsKey(childElement.Name))
                    {
                        // Recursion means nested registered elements become sub-nodes in document
                        // order.
                        currentNode.AddSubNode(XmlConfigNode.ParseXml(childElement));
                    }
                    else if (childElement.Attributes["value"] != null)
                    {
                        // For example, <port value="5"/> with no factory for "port" gives
                        // parameters["port"] = "5". A child with neither a factory nor a value
                        // attribute is ignored.
                        currentNode.AddParameter(childElement.Name, childElement.Attributes["value"].Value);
                    }
                }
            }
            return currentNode;
        }
        #endregion

        protected XmlConfigNode(string nodeName)
        {
            this.nodeName = nodeName;
        }

        protected virtual void AddParameter(string name, string value)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            parameters[name] = value;
        }

        protected virtual void AddAttribute(string name, string value)
        {
            if (attributes == null)
            {
                attributes = new Dictionary<string, string>();
            }
            attributes[name] = value;
        }

        /// <summary>
        /// Unlike parameters, sub-nodes are never merged, so duplicates are all kept.
        /// </summary>
        protected virtual void AddSubNode(XmlConfigNode value)
        {
            if (subNodes == null)
            {
                subNodes = new List<XmlConfigNode>();
            }
            subNodes.Add(value);
        }

        /// <summary>
        /// Writes the configuration node into the document.
        /// </summary>
        public XmlElement WriteXml(XmlDocument document)
        {
            // Shallow snapshots are taken before OnWriteXml so that any change the hook makes
            // affects only this output and is undone at the end. Child nodes are shared objects;
            // each child restores its own state in its own WriteXml.
            Dictionary<string, string> attributesCopy = attributes != null ? new Dictionary<string, string>(attributes) : null;
            Dictionary<string, string> parametersCopy = parameters != null ? new Dictionary<string, string>(parameters) : null;
            List<XmlConfigNode> subNodesCopy = subNodes != null ? new List<XmlConfigNode>(subNodes) : null;

            OnWriteXml();
            XmlElement element = document.CreateElement(nodeName);
            if (attributes != null)
            {
                List<string> attNames = new List<string>(attributes.Keys);
                // Sorting makes the output order independent of dictionary order.
                attNames.Sort();
                foreach (string key in attNames)
                {
                    element.Attributes.Append(document.CreateAttribute(key)).Value = attributes[key];
                }
            }
            if (parameters != null)
            {
                List<string> paramNames = new List<string>(parameters.Keys);
                paramNames.Sort();
                foreach (string key in paramNames)
                {
                    // Parameters are written as <name value="..."/>, not as param elements, so
                    // <param name="x" value="1"/> comes back as <x value="1"/>. If x has a
                    // registered factory, reparsing that output gives a sub-node.
                    XmlElement param = document.CreateElement(key);
                    param.Attributes.Append(document.CreateAttribute("value")).Value = parameters[key];
                    element.AppendChild(param);
                }
            }
            if (subNodes != null)
            {
                foreach (XmlConfigNode subNode in subNodes)
                {
                    element.AppendChild(subNode.WriteXml(document));
                }
            }

            attributes = attributesCopy;
            parameters = parametersCopy;
            subNodes = subNodesCopy;
            return element;
        }

        /// <summary>
        /// By default the hook does nothing.
        /// </summary>
        protected virtual void OnWriteXml()
        {
            return;
        }
    }
}
