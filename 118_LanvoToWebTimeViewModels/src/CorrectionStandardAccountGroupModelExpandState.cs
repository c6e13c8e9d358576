/*
 * Remembers which standard account groups are expanded, storing them under a preferences key as
 * "|"-separated entries of the form Type;IsTotal=bool. The constructor loads and parses the stored
 * string. Save merges the current state of expandable models into the set and writes it back, and
 * ApplyExpandState sets each model's IsExpanded from the set. A key pairs the group's Type with
 * its ShowTotal flag, so one type shown as a total and as a normal group keeps separate states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels {
    public class CorrectionStandardAccountGroupModelExpandState {
        private string key;
        /// <summary>
        /// Lives as long as the instance. Groups missing from the models passed to Save keep
        /// whatever entry they already have.
        /// </summary>
        private HashSet<GroupExpandKey> expanded = new HashSet<GroupExpandKey>();

        public CorrectionStandardAccountGroupModelExpandState(string key) {
            this.key = key;
            // RemoveEmptyEntries discards the empty piece after the trailing separator that Save
            // writes. Entries that fail to parse are skipped without error.
            foreach (string k in Preferences.GetValueOrDefault<string>(key, string.Empty).Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)) {
                GroupExpandKey gk;
                if (GroupExpandKey.TryParse(k, out gk)) {
                    expanded.Add(gk);
                }
            }
        }

        public void Save(IEnumerable<CorrectionStandardAccountGroupModel> models) {
            if (models != null) {
                // Models that cannot expand leave their stored entry untouched.
                foreach (CorrectionStandardAccountGroupModel model in models.Where(m => m.CanExpand)) {
                    if (model.IsExpanded) {
                        expanded.Add(MakeKey(model));
                    }
                    else {
                        expanded.Remove(MakeKey(model));
                    }
                }
                // Each entry is followed by "|". Entry order follows HashSet enumeration, which is
                // not fixed.
                Preferences.SetValue(key, string.Concat(expanded.Select(k => k.ToString() + "|").ToArray()));
            }
        }

        public void ApplyExpandState(IEnumerable<CorrectionStandardAccountGroupModel> models) {
            // When nothing is stored, the models keep their current IsExpanded. Otherwise a model
            // that cannot expand is forced to false.
            if (expanded != null && expanded.Count > 0) {
                foreach (CorrectionStandardAccountGroupModel model in models) {
                    model.IsExpanded = model.CanExpand && expanded.Contains(MakeKey(model));
                }
            }
        }

        static GroupExpandKey MakeKey(CorrectionStandardAccountGroupModel group) {
            return new GroupExpandKey {
                Type = group.Type,
                IsTotal = group.ShowTotal
            };
        }

        /// <summary>
        /// As a struct with default value equality, it is compared field by field, so HashSet
        /// lookups match on Type and IsTotal.
        /// </summary>
        private struct GroupExpandKey {
            public StandardAccountType Type;
            public bool IsTotal;

            public static bool TryParse(string text, out GroupExpandKey key) {
                try {
                    // Type is the text before the first ';' and IsTotal is the text after the
                    // first '='. If there is no ';', IndexOf returns -1 and Substring throws,
                    // which lands in the catch below. Enum.Parse here is case-sensitive.
                    StandardAccountType type = (StandardAccountType)Enum.Parse(typeof(StandardAccountType), text.Substring(0, text.IndexOf(';')));
                    bool isTotal = bool.Parse(text.Substring(text.IndexOf('=') + 1));
                    key = new GroupExpandKey {
                        Type = type,
                        IsTotal = isTotal
                    };
                    return true;
                }
                catch {
                    key = new GroupExpandKey();
                    return false;
                }
            }

            public override string ToString() {
                return string.Format("{0};IsTotal={1}", Type, IsTotal);
            }
        }
    }
}
