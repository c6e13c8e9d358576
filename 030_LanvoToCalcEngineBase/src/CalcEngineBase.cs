/*
 * CalcEngineBase holds what a derived calculation engine shares: its configuration, an optional
 * map from standard interval types to ids, and a localized text cache. Interval ids are looked up
 * through the map when one has been set. Engine settings given as XML text are turned into objects
 * with the deserialization helper.
 */
using System;
using System.Collections.Generic;


using LanvoTo.Contracts;

namespace LanvoTo.CalcEngine.Base
{
    public class CalcEngineBase
    {
        #region Logger

        private static PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("calcengine");

        #endregion


        protected CalcEngineConfig config;


        /// <summary>
        /// For performance, when calculating currently free for many requests in same batch:
        /// Default for null is calendar item type, when no map is set.
        /// </summary>
        protected Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> standardIntervalIdMap;


        protected PRITANEX.Localization.LocalizedTextCache localizedTextCache;

        
        #region Base methods

        protected CalcEngineBase(CalcEngineConfig config, PRITANEX.Localization.LocalizedTextCache textCache)
        {
            this.config = config;

            this.localizedTextCache = textCache;
        }

        public void SetStandardIntervalMap(Dictionary<WebTime.Bocif.ScheduleStandardIntervalType, int> map)
        {
            standardIntervalIdMap = map;
        }

        /// <summary>
        /// Returns null in two cases that callers cannot tell apart: no map has been set, or the
        /// map has no entry for the type. For example, with a map holding only one type, asking for
        /// any other type gives null.
        /// </summary>
        protected int? GetScheduleStandardIntervalTypeId(WebTime.Bocif.ScheduleStandardIntervalType standardIntervalType)
        {
            if (standardIntervalIdMap is null)
                return null;

            if (standardIntervalIdMap.ContainsKey(standardIntervalType))
                return standardIntervalIdMap[standardIntervalType];
            return null;
        }

        public void Initialize()
        {
        }

        public string GetId()
        {
            // The engine's id is the configured Uri, so config must not be null when this is
            // called.
            return config.Uri;
        }

        public RuleGroup[] GetCompatibleRules()
        {
            throw new NotImplementedException();
        }

        #endregion


        #region Helper functions
        protected T DeSerialize<T>(string xmlConfig)
        {
            // Only leading spaces, newlines, carriage returns and tabs are removed, because an XML
            // declaration must be the very first text in a document. Trailing whitespace is left
            // as it is.
            xmlConfig = xmlConfig.TrimStart(new char[] { ' ', '\n', '\r', '\t' });

            System.IO.StringReader stringReader = new System.IO.StringReader(xmlConfig);
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

            return (T)serializer.Deserialize(stringReader);
        }
        #endregion
    }
}
