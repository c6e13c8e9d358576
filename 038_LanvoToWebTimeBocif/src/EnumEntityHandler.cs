using System.Collections.Generic;
using PRITANEX.Collections;
namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Helper class with common functionality for entities which are handled as enum using the enum utils.
    /// </summary>
    /// <typeparam name="T">
    /// The enum type to handle
    /// </typeparam>
    public abstract class EnumEntityHandler<T> : IEnumEntityHandler
    {
        private EnumParser<T> parser;
        private Dictionary<T, int> valueToId;
        private Dictionary<int, T> idToValue;

        /// <summary>
        /// Returns a dictionary with the currently defined values in the entity store.
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerable<KeyValuePair<int, string>> CurrentValues();
        
        /// <summary>
        /// Create a new database entity with the given value.
        /// </summary>
        /// <param name="value">Name to be defined for the entity</param>
        /// <returns>Id for the new row</returns>
        protected abstract int CreateValue(string value);

        /// <summary>
        /// Constructor.
        /// </summary>
        public EnumEntityHandler()
        {
        }

        /// <summary>
        /// Ensures that cache is loaded.
        /// </summary>
        public void Preload()
        {
            EnsureCache();
        }

        /// <summary>
        /// Returns the id for the entity corresponding to the given enum value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetId(T value)
        {
            EnsureCache();
            // This throws KeyNotFoundException only for a value that the parser does not list,
            // since every listed value gets a row while the cache loads.
            return valueToId[value];
        }

        /// <summary>
        /// Returns the enum value for the entity with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetValue(int id)
        {
            EnsureCache();
            // This throws KeyNotFoundException for an id whose name did not parse or which was
            // added to the store after the cache was built.
            return idToValue[id];
        }

        private void EnsureCache()
        {
            // The cache counts as loaded only when both dictionaries exist. The two are rebuilt
            // together, and a failure part way through clears them both so the next call rebuilds.
            if (this.valueToId == null || this.idToValue == null)
            {
                this.parser = new EnumParser<T>(true);
                this.valueToId = new Dictionary<T, int>();
                this.idToValue = new Dictionary<int, T>();

                try
                {
                    T value;
                    // Stored names that the parser cannot map to a value are skipped and stay unknown
                    // to GetValue. If two rows parse to the same value, the later row's id wins in
                    // valueToId, while idToValue keeps both ids.
                    foreach (KeyValuePair<int, string> i in CurrentValues())
                    {
                        if (this.parser.TryParse(i.Value, out value))
                        {
                            AddValue(value, i.Key);
                        }
                    }

                    // This pass runs after the load so that only values with no stored row are
                    // created. Running it first would create duplicate rows for values that already
                    // exist.
                    foreach (T value2 in parser.Values)
                    {
                        if (!this.valueToId.ContainsKey(value2))
                        {
                            // The stored name is value2.ToString(), so it must parse back to value2 on
                            // the next load, or a new row would be created every time the cache is
                            // built.
                            AddValue(value2, CreateValue(value2.ToString()));
                        }
                    }
                }
                catch
                {
                    this.valueToId = null;
                    this.idToValue = null;
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Return all actual currently defined values in the form of a dictionary. 
        /// </summary>
        public IEnumerable<KeyValuePair<T, int>> Values
        {
            get
            {
                EnsureCache();
                // The live dictionary is returned, so callers see later changes and should not
                // modify it.
                return this.valueToId;
            }
        }

        private void AddValue(T value, int id)
        {
            this.valueToId[value] = id;
            this.idToValue[id] = value;
        }
    }
}
