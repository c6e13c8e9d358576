using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public abstract class HistoryTable<O, H, RH>
        where O : DataEntity // owner type
        where H : DataEntity, IHistoryEntity // historic entity type
        where RH : class // history type
    {
        private O oid; // the owner
        private List<H> historicEntities;
        private IRelatedCollection<H> relatedHistory;
        private List<PropertyOperand> properties;
        private List<PropertyOperand> uniqueProperties;
        private List<PropertyOperand> trackedUpdates;
        private DateTime finalTime = DateTime.MinValue;
        private SortedList<DateTime, List<KeyValuePair<PropertyOperand, object>>> changes;

        /// <summary>
        /// Gets the history for the oid of this table.
        /// </summary>
        /// <returns>The history.</returns>
        public abstract RH GetHistory();

        /// <summary>
        /// Gets the changes in the specified history.
        /// </summary>
        /// <param name="history">The history.</param>
        /// <returns>A set of changes.</returns>
        protected abstract IEnumerable<HistoricChange> GetHistoricChanges(RH history);

        protected HistoryTable(O oid, IRelatedCollection<H> history)
        {
            // Keys are kept sorted by time; every lookup below relies on index 0 being the
            // earliest entry.
            changes = new SortedList<DateTime, List<KeyValuePair<PropertyOperand, object>>>();
            this.oid = oid;
            this.properties = new List<PropertyOperand>(GetProperties());
            this.uniqueProperties = new List<PropertyOperand>(GetUniqueProperties());
            this.historicEntities = new List<H>();
            this.relatedHistory = history;
            // Entities are made distinct by Id before they are replayed, so a duplicate does not
            // add its values twice.
            this.historicEntities = relatedHistory.Distinct(i => i.Id.Value).ToList();
            foreach (H h in historicEntities)
            {
                AddHistoryEntity(h);
            }
        }

        /// <summary>
        /// Gets the identifier for the entity that is owner of this history table.
        /// </summary>
        public O Oid
        {
            get
            {
                return oid;
            }
        }

        /// <summary>
        /// Gets or sets the creation time of the history.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                if (changes.Count == 0)
                {
                    throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
                }
                return changes.Keys[0];
            }

            set
            {
                if (changes.Count == 0)
                {
                    throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
                }
                // Moving the creation time earlier re-keys the first entry, which holds the
                // initial values, so no values are lost.
                if (value < changes.Keys[0])
                {
                    List<KeyValuePair<PropertyOperand, object>> list = changes.Values[0];
                    changes.RemoveAt(0);
                    changes.Add(value, list);
                }
                else if (value > changes.Keys[0])
                {
                    Dictionary<PropertyOperand, object> dict = new Dictionary<PropertyOperand, object>();
                    while (changes.Count > 0 && value >= changes.Keys[0])
                    {
                        foreach (KeyValuePair<PropertyOperand, object> change in changes.Values[0])
                        {
                            dict[change.Key] = change.Value;
                        }
                        changes.RemoveAt(0);
                    }
                    changes.Add(value, new List<KeyValuePair<PropertyOperand, object>>(dict));
                }
            }
        }

        /// <summary>
        /// Gets the period between the creation time and deletion time of the history.
        /// </summary>
        public ViewPeriod HistoryPeriod
        {
            get
            {
                return new ViewPeriod(CreateTime == DateTime.MinValue ? (DateTime?)null : CreateTime, DeleteTime == DateTime.MaxValue ? (DateTime?)null : DeleteTime);
            }
        }

        /// <summary>
        /// Gets or sets the deletion time of the history.
        /// </summary>
        public DateTime DeleteTime
        {
            get
            {
                if (changes.Count == 0)
                {
                    throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
                }
                return finalTime;
            }
            set
            {
                if (changes.Count == 0)
                {
                    throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
                }
                // Extending the deletion time only moves finalTime; the last values stay in force
                // up to the new end.
                if (value > finalTime)
                {
                    finalTime = value;
                }
                else if (value < finalTime)
                {
                    // Shortening the history drops every entry at or after the new deletion time.
                    // Keys are removed from the end so the remaining indexes stay valid.
                    for (int i = changes.Count - 1; i >= 0; i--)
                    {
                        if (changes.Keys[i] >= value)
                        {
                            changes.RemoveAt(i);
                        }
                    }
                    finalTime = value;
                }
            }
        }

        /// <summary>
        /// Gets all the changes in the history.
        /// </summary>
        /// <returns>The changes.</returns>
        public IEnumerable<HistoricChange> GetChanges()
        {
            if (changes.Count == 0)
            {
                yield break;
            }
            // oldValues keeps the value each property had before the current entry, so every
            // Change event carries its old and new value. The first entry holds the initial values
            // and yields only a Create event, and only when the history does not start at
            // MinValue.
            Dictionary<PropertyOperand, object> oldValues = new Dictionary<PropertyOperand, object>();
            for (int i = 0; i < changes.Count; i++)
            {
                if (i == 0 && changes.Keys[i] != DateTime.MinValue)
                {
                    yield return new HistoricChange(changes.Keys[i], HistoricChangeType.Create);
                }
                foreach (KeyValuePair<PropertyOperand, object> current in changes.Values[i])
                {
                    if (i > 0)
                    {
                        Object old;
                        oldValues.TryGetValue(current.Key, out old);
                        yield return new HistoricChange(changes.Keys[i], current.Key, old, current.Value);
                    }
                    oldValues[current.Key] = current.Value;
                }
            }
            if (finalTime != DateTime.MaxValue)
            {
                yield return new HistoricChange(finalTime, HistoricChangeType.Delete);
            }
        }

        /// <summary>
        /// Adds changes to this history.
        /// </summary>
        /// <param name="history">The history.</param>
        /// <param name="finalHistory">The changes should be added after this history that we assume is the last entity before the history is deleted.</param>
        public void AddChanges(RH history, H finalHistory)
        {
            AddChanges(history, GetValues(finalHistory));
        }

        /// <summary>
        /// The events are sorted by time. Each Change event carries the old value, which was in
        /// force from the previous change of the same property (or the creation time) up to the
        /// change time. finalValues then supply the values from the last change up to the deletion
        /// time.
        /// </summary>
        public void AddChanges(RH history, IEnumerable<KeyValuePair<PropertyOperand, object>> finalValues)
        {
            List<HistoricChange> hentities = new List<HistoricChange>(GetHistoricChanges(history));
            hentities.Sort((a, b) => a.Time.CompareTo(b.Time));
            DateTime historyCreateTime = DateTime.MinValue;
            DateTime historyDeleteTime = DateTime.MaxValue;
            Dictionary<PropertyOperand, DateTime> dict = new Dictionary<PropertyOperand, DateTime>();
            for (int i = 0; i < hentities.Count; i++)
            {
                switch (hentities[i].Type)
                {
                    // Create must come first and Delete last after sorting; otherwise an
                    // ArgumentException is thrown.
                    case HistoricChangeType.Create:
                        if (i != 0)
                        {
                            throw new ArgumentException(Localization.GetText(Texts.HistoryCreateMustBeFirstEvent));
                        }
                        historyCreateTime = hentities[i].Time;
                        break;
                    case HistoricChangeType.Delete:
                        if (i != hentities.Count - 1)
                        {
                            throw new ArgumentException(Localization.GetText(Texts.HistoryDeleteMustBeLastEvent));
                        }
                        historyDeleteTime = hentities[i].Time;
                        break;
                    case HistoricChangeType.Change:
                        {
                            DateTime startTime;
                            if (!dict.TryGetValue(hentities[i].Property, out startTime))
                            {
                                startTime = historyCreateTime;
                            }
                            AddChange(startTime, hentities[i].Time, hentities[i].Property, hentities[i].OldValue, true);
                            dict[hentities[i].Property] = hentities[i].Time;
                            break;
                        }
                    default:
                        break;
                }
            }
            foreach (KeyValuePair<PropertyOperand, object> p in finalValues)
            {
                DateTime time;
                if (!dict.TryGetValue(p.Key, out time))
                {
                    time = historyCreateTime;
                }
                AddChange(time, historyDeleteTime, p.Key, p.Value, true);
            }
            // Creation and deletion times are set last, so entries built from the events are
            // trimmed to the history's own period.
            this.CreateTime = historyCreateTime;
            this.DeleteTime = historyDeleteTime;
        }

        /// <summary>
        /// Verifies that the validity periods of the history entries in this history is intersecting the specified period.
        /// </summary>
        /// <param name="start">The start time of the evaluation period.</param>
        /// <param name="end">The end time of the evaluation period.</param>
        /// <returns><b>True</b> if the history is intersecting the specified period, otherwise <b>false</b>.</returns>
        public bool IsPartiallyValidDuring(DateTime start, DateTime end)
        {
            // The period end is exclusive at both sides: a history deleted exactly at start, or
            // created exactly at end, does not count.
            return start < this.DeleteTime && end > this.CreateTime;
        }

        /// <summary>
        /// Gets the history entity of the values representing the state this history had at the specified time.
        /// </summary>
        /// <param name="dateTime">The time.</param>
        /// <returns>A history entity.</returns>
        public H GetHistoryEntityAt(DateTime dateTime)
        {
            if (changes.Count == 0)
            {
                throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
            }
            // Entries are applied in key order up to and including dateTime, so each property ends
            // with the value in force at that time.
            H he = relatedHistory.New(false); // a view of the values, not a row of the history
            for (int i = 0; i < changes.Count; i++)
            {
                if (changes.Keys[i] > dateTime)
                {
                    break;
                }
                foreach (KeyValuePair<PropertyOperand, object> current in changes.Values[i])
                {
                    he.SetValue(current.Key.PropertyIndex, current.Value);
                }
            }
            return he;
        }

        /// <summary>
        /// Gets the history entity of the values representing the state this history had at the specified period.
        /// </summary>
        /// <param name="period">The period.</param>
        /// <returns>A history entity.</returns>
        public H GetHistoryEntityInPeriod(ViewPeriod period)
        {
            DateTime end = period.NullableEnd.GetValueOrDefault(DateTime.MaxValue);
            if (changes.Count == 0)
            {
                throw new ArgumentException(Localization.GetText(Texts.HistoryContainNoValues));
            }
            H he = relatedHistory.New(false); // a view of the values, not a row of the history
            for (int i = 0; i < changes.Count; i++)
            {
                // The period end is exclusive: an entry starting exactly at the end is not
                // applied. A null end means MaxValue, which applies every entry.
                if (changes.Keys[i] >= end)
                {
                    break;
                }
                foreach (KeyValuePair<PropertyOperand, object> current in changes.Values[i])
                {
                    he.SetValue(current.Key.PropertyIndex, current.Value);
                }
            }
            return he;
        }

        /// <summary>
        /// Gets the historic value of the specified property at the specified time time.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="dateTime">The time.</param>
        /// <returns>The value of the specified property in this history at the specified time. Returns <b>null</b> if it does not exist.</returns>
        protected object GetHistoricValueAt(PropertyOperand property, DateTime dateTime)
        {
            object value = null;
            for (int i = 0; i < changes.Count; i++)
            {
                if (changes.Keys[i] > dateTime)
                {
                    break;
                }
                foreach (KeyValuePair<PropertyOperand, object> current in changes.Values[i])
                {
                    if (current.Key.PropertyIndex == property.PropertyIndex)
                    {
                        value = current.Value;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the last historic value of the specified property before the specified time time.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="dateTime">The time.</param>
        /// <returns>The value of the specified property in this history before the specified time. Returns <b>null</b> if it does not exist.</returns>
        protected object GetHistoricValueBefore(PropertyOperand property, DateTime dateTime)
        {
            object value = null;
            for (int i = 0; i < changes.Count; i++)
            {
                // Unlike GetHistoricValueAt, an entry at exactly dateTime is excluded.
                if (changes.Keys[i] >= dateTime)
                {
                    break;
                }
                foreach (KeyValuePair<PropertyOperand, object> current in changes.Values[i])
                {
                    if (current.Key.PropertyIndex == property.PropertyIndex)
                    {
                        value = current.Value;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the historic properties to track on the history entity.
        /// </summary>
        /// <returns>A set of properties.</returns>
        protected virtual IEnumerable<PropertyOperand> GetProperties()
        {
            // Identity and row version columns are left out, as the storage assigns them and they
            // are not history values.
            return
                from p in EntityOperands.Star<H>()
                where p is PropertyOperand && !((PropertyOperand)p).ColumnDescription.IsIdentity && !((PropertyOperand)p).ColumnDescription.IsRowVersion
                select (PropertyOperand)p;
        }

        protected virtual IEnumerable<PropertyOperand> GetUniqueProperties()
        {
            yield break;
        }

        /// <summary>
        /// Gets the history entities for the history changes.
        /// </summary>
        /// <returns>A set of history entities.</returns>
        public IEnumerable<H> GetHistoryEntities()
        {
            if (changes.Count == 0)
            {
                yield break;
            }
            Dictionary<PropertyOperand, object> dict = new Dictionary<PropertyOperand, object>();
            for (int i = 0; i < changes.Count; i++)
            {
                foreach (KeyValuePair<PropertyOperand, object> keyValue in changes.Values[i])
                {
                    dict[keyValue.Key] = keyValue.Value;
                }
                DateTime from = changes.Keys[i];
                // Each row runs from its key to the next key, and the last row runs to finalTime.
                // MinValue and MaxValue become null, meaning open ended. dict accumulates values,
                // so every row holds the full state.
                DateTime to = (i == changes.Count - 1) ? finalTime : changes.Keys[i + 1];
                H hList = GetHistoricEntity(dict, oid);
                hList.From = from == DateTime.MinValue ? (DateTime?)null : from;
                hList.To = to == DateTime.MaxValue ? (DateTime?)null : to;
                yield return hList;
            }
        }

        /// <summary>
        /// Adds a history entity to the history table.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void AddHistoryEntity(H entity)
        {
            // A null From or To is treated as an open end, MinValue or MaxValue.
            DateTime from = entity.From ?? DateTime.MinValue;
            DateTime to = entity.To ?? DateTime.MaxValue;
            foreach (KeyValuePair<PropertyOperand, object> change in GetValues(entity))
            {
                AddChange(from, to, change.Key, change.Value, false);
            }
        }

        /// <summary>
        /// Adds a history update to the history.
        /// </summary>
        /// <param name="from">The start time of the update.</param>
        /// <param name="to">The end time of the update.</param>
        /// <param name="property">The property that should updated.</param>
        /// <param name="value">The new value of the property.</param>
        public void AddUpdate(DateTime from, DateTime to, PropertyOperand property, object value)
        {
            AddChange(from, to, property, value, false);
        }

        /// <summary>
        /// Adds a set of history update to the history.
        /// </summary>
        /// <param name="from">The start time of the update.</param>
        /// <param name="to">The end time of the update.</param>
        /// <param name="values">The values that should be updated.</param>
        public void AddUpdates(DateTime from, DateTime to, IEnumerable<KeyValuePair<PropertyOperand, object>> values)
        {
            // The update is clipped to the history's period; if nothing is left it is ignored.
            DateTime begin = from < this.CreateTime ? this.CreateTime : from;
            DateTime end = to > this.DeleteTime ? this.DeleteTime : to;
            if (begin >= end)
            {
                return;
            }
            foreach (KeyValuePair<PropertyOperand, object> change in values)
            {
                AddChange(begin, end, change.Key, change.Value, true);
            }
        }

        /// <summary>
        /// Core write path: makes property hold value over [from, to) and keeps later values after
        /// to. Entries inside the range for this property are removed first, then a start entry is
        /// added only if the value differs from what was in force before from, and an end entry
        /// restores the prior value at to. Example: value A from 1 to MaxValue, AddChange(5, 8, p,
        /// B) leaves entries 1:A, 5:B, 8:A.
        /// </summary>
        private void AddChange(DateTime from, DateTime to, PropertyOperand property, object value, bool track)
        {
            // A change starting before the first key moves the creation time back first, so the
            // earliest entry keeps holding the full set of values from the new start.
            if (changes.Count > 0 && from < changes.Keys[0])
            {
                this.CreateTime = from;
            }
            // Tracking is checked before ClearRange, because IsUpdate must read the values as they
            // were before this change removes them.
            if (track && IsUpdate(from, to, property, value))
            {
                if (trackedUpdates == null)
                {
                    trackedUpdates = new List<PropertyOperand>();
                }
                trackedUpdates.Add(property);
            }
            Object startValue;
            Object endValue;
            // startValue is the value in force just before from and endValue the last value seen
            // up to and including to; DBNull.Value means no entry was found, which differs from a
            // stored null.
            ClearRange(from, to, property, out startValue, out endValue);
            if (startValue == DBNull.Value || !AreEqual(startValue, value))
            {
                AddChangeEntry(from, property, value);
            }
            // finalTime must be widened before the end entry check, so a change that runs past the
            // current end extends the history and adds no restoring entry at to.
            finalTime = to > finalTime ? to : finalTime;
            // The restoring entry is only written when the range ends inside the history; at or
            // past finalTime there is nothing after to that needs the old value.
            if (endValue != DBNull.Value && !AreEqual(endValue, value) && to < finalTime)
            {
                AddChangeEntry(to, property, endValue);
            }
        }

        private bool AreEqual(object a, object b)
        {
            // Null-aware equality, so two nulls compare equal and a null value can be compared
            // with a non-null one.
            return a != null ? a.Equals(b) : b == null || b.Equals(a);
        }

        private bool IsUpdate(DateTime from, DateTime to, PropertyOperand property, object value)
        {
            foreach (HistoricValue hv in GetHistoricValues(property))
            {
                if (hv.ValidPeriod.IsIntersecting(from, to) && !AreEqual(hv.Value, value))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasBeenUpdated(PropertyOperand property)
        {
            return trackedUpdates != null && trackedUpdates.Contains(property);
        }

        private void AddChangeEntry(DateTime time, PropertyOperand property, object value)
        {
            List<KeyValuePair<PropertyOperand, object>> list = null;
            if (!changes.TryGetValue(time, out list))
            {
                changes.Add(time, list = new List<KeyValuePair<PropertyOperand, object>>());
            }
            list.Add(new KeyValuePair<PropertyOperand, object>(property, value));
        }

        /// <summary>
        /// Walks the sorted keys once. Keys before from only record the last value of the property;
        /// keys in [from, to] lose their entry for it, and a key left with no entries is removed,
        /// so i is not advanced in that case.
        /// </summary>
        private void ClearRange(DateTime from, DateTime to, PropertyOperand property, out Object startValue, out Object endValue)
        {
            startValue = DBNull.Value;
            endValue = DBNull.Value;
            for (int i = 0; i < changes.Count; )
            {
                if (changes.Keys[i] < from)
                {
                    for (int k = 0; k < changes.Values[i].Count; k++)
                    {
                        if (changes.Values[i][k].Key.Equals(property))
                        {
                            startValue = endValue = changes.Values[i][k].Value;
                            break;
                        }
                    }
                }
                else if (changes.Keys[i] >= from && changes.Keys[i] <= to)
                {
                    for (int k = 0; k < changes.Values[i].Count; k++)
                    {
                        if (changes.Values[i][k].Key.Equals(property))
                        {
                            endValue = changes.Values[i][k].Value;
                            changes.Values[i].RemoveAt(k);
                            break;
                        }
                    }
                    if (changes.Values[i].Count == 0)
                    {
                        changes.RemoveAt(i);
                        continue;
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Synchronizes the history entity history with this history table.
        /// </summary>
        /// <returns><b>True</b> if changes have been made to the persisted history, otherwise <b>false</b>.</returns>
        public bool Synchronize()
        {
            // Uniqueness is checked before anything is written, so a conflict throws and leaves
            // storage untouched.
            AssertUniqueProperties();
            bool updated = false;
            // Stored rows are compared with the rows rebuilt from the changes. Rows that are
            // identical are only removed from the related collection and not deleted. For
            // differing rows the stored one is deleted and the rebuilt one saved.
            IEnumerable<IEntityComparerMatch<H>> result = EntityComparer.Compare(this.historicEntities, this.GetHistoryEntities(), properties);
            foreach (IEntityComparerMatch<H> match in result)
            {
                if (match.Difference == 0)
                {
                    this.relatedHistory.Remove(match.Right);
                }
                else
                {
                    if (match.Left != null)
                    {
                        this.relatedHistory.Delete(match.Left);
                    }
                    if (match.Right != null)
                    {
                        match.Right.Save();
                    }
                    updated = true;
                }
            }
            return updated;
        }

        public IEnumerable<HistoricValue> GetHistoricValues(PropertyOperand property)
        {
            if (changes.Count == 0)
            {
                yield break;
            }
            DateTime? start = null;
            object value = null;
            for (int i = 0; i < changes.Count; i++)
            {
                // Only keys that mention the property start a new value period; each period ends
                // at the next such key.
                KeyValuePair<PropertyOperand, object> historicValue = changes.Values[i].Where(o => o.Key.Equals(property)).FirstOrNull();
                if (!object.ReferenceEquals(historicValue.Key, null))
                {
                    if (start.HasValue)
                    {
                        yield return new HistoricValue(start.Value, this.changes.Keys[i], property, value);
                    }
                    start = this.changes.Keys[i];
                    value = historicValue.Value;
                }
            }
            // The last period ends at finalTime, and is only yielded when it is not empty.
            if (start.HasValue && start < finalTime)
            {
                yield return new HistoricValue(start.Value, this.finalTime, property, value);
            }
        }

        private void AssertUniqueProperties()
        {
            foreach (PropertyOperand property in uniqueProperties)
            {
                foreach (HistoricValue value in GetHistoricValues(property))
                {
                    var relatedIDs = LoadOidsForUniqueAssertion(value);

                    // A value is unique only when the only owners holding it are this owner
                    // itself.
                    if (relatedIDs.Any(id => id != oid.Id.Value))
                    {
                        throw new HistoricValueNotUniqueException(value.Property);
                    }
                }
            }
        }

        protected virtual IEnumerable<int> LoadOidsForUniqueAssertion(HistoricValue historicValue)
        {
            yield break;
        }

        private IEnumerable<KeyValuePair<PropertyOperand, object>> GetValues(H historicEntity)
        {
            return properties.Select(p => new KeyValuePair<PropertyOperand, object>(p, historicEntity.GetValue<object>(p.PropertyIndex)));
        }

        private H GetHistoricEntity(IEnumerable<KeyValuePair<PropertyOperand, object>> values, O oid)
        {
            H entity = relatedHistory.New(true);
            foreach (KeyValuePair<PropertyOperand, object> value in values)
            {
                entity.SetValue(value.Key.PropertyIndex, value.Value);
            }
            return entity;
        }
    }
}
