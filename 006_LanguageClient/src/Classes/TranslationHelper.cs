/*
 * Static helpers that check and store text rows through the data context, keyed by domain,
 * language and text id, with a flag that separates original rows from custom ones. Both validators
 * reject a missing language or text, then require every brace placeholder found by PickupParams in
 * the reference text to appear in the candidate. The two save methods either update the first
 * matching row or insert a new one, and return the entity's save result.
 */
namespace LanguageClient.Classes
{
    using PRITANEX.Shared.Orm;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using LanvoTo.Entities;

    public static class TranslationHelper
    {
        /// <summary>
        /// Checks the clone's attached translation against the clone's own text. The translation
        /// may add placeholders but must not drop any, and a placeholder used twice needs to appear
        /// only once.
        /// </summary>
        public static TextValidationResult IsTranslationValid(TextClone textClone)
        {
            if (textClone.Translation.LanguageId == null) return new TextValidationResult(false, "No languageId");
            if (textClone.Translation.TextValue == null)  return new TextValidationResult(false, "No text");
            if (textClone.Translation.LanguageId == string.Empty) return new TextValidationResult(false, "No languageId");
            if (textClone.Translation.TextValue == string.Empty)  return new TextValidationResult(false, "No text");
            // PickupParams is lazy, so each Contains call below rescans the translation text from
            // the start.
            var paramsInOriginal = PickupParams(textClone.TextValue);
            var paramsInTranslation = PickupParams(textClone.Translation.TextValue);
            foreach (var param in paramsInOriginal)
            {
                if (!paramsInTranslation.Contains(param))
                    return new TextValidationResult(false, "Missing parameters");
            }

            return new TextValidationResult(true, "Valid");
        }

        /// <summary>
        /// Checks the edited text against the stored original row (custom flag "0") with the same
        /// language, domain and text id, not against the clone's own reference text.
        /// </summary>
        public static TextValidationResult IsTextValid(LanvoToDataContext context, TextClone textClone)
        {
            if (textClone.LanguageId == null) return new TextValidationResult(false, "No languageId");
            if (textClone.TextValue == null)  return new TextValidationResult(false, "No text");
            if (textClone.LanguageId == string.Empty) return new TextValidationResult(false, "No languageId");
            if (textClone.TextValue == string.Empty)  return new TextValidationResult(false, "No text");
            var original = context.Text.Load(t => t.IsCustoom == "0" &
                    t.LanguageId == textClone.LanguageId &
                    t.DomainId == textClone.DomainId &
                    t.TextId == textClone.TextId).First();
            var paramsInOriginal = PickupParams(original.TextValue);
            var paramsInTranslation = PickupParams(textClone.TextValue);
            foreach (var param in paramsInOriginal)
            {
                if (!paramsInTranslation.Contains(param))
                    return new TextValidationResult(false, "Missing parameters");
            }

            return new TextValidationResult(true, "Valid");
        }

        /// <summary>
        /// Saves under the translation's language. The lookup ignores the custom flag, so an
        /// existing row of either kind counts; with overWriteExisting false nothing is written and
        /// false is returned.
        /// </summary>
        public static bool SaveTranslation(LanvoToDataContext context, TextClone textClone, bool overWriteExisting)
        {
            var existing = context.Text.Load(t => t.DomainId == textClone.DomainId &
                    t.LanguageId == textClone.Translation.LanguageId &
                    t.TextId == textClone.TextId).ToList();
            if (existing.Any())
            {
                if (overWriteExisting)
                {
                    // Only the first match changes, and only its text; its custom flag stays as it
                    // was.
                    Text entity = existing.First();
                    entity.TextValue = textClone.Translation.TextValue;
                    return entity.Save();
                }
                return false;
            }
            else
            {
                Text entity = context.Text.New();
                entity.DomainId = textClone.DomainId;
                entity.LanguageId = textClone.Translation.LanguageId;
                entity.TextId = textClone.TextId;
                entity.TextValue = textClone.Translation.TextValue;
                entity.IsCustoom = textClone.IsCustom;
                return entity.Save();
            }
        }

        /// <summary>
        /// Stores an override in the clone's own language. Only rows flagged custom are matched, so
        /// the original row is never touched and the custom row sits beside it under the same key.
        /// </summary>
        public static bool SaveCustom(LanvoToDataContext context, TextClone textClone, bool overWriteExisting)
        {

            var existing = context.Text.Load(t => t.DomainId == textClone.DomainId &
                    t.LanguageId == textClone.LanguageId &
                    t.TextId == textClone.TextId & t.IsCustoom=="1").ToList();
            if (existing.Any())
            {
                if (overWriteExisting)
                {
                    Text entity = existing.First();
                    entity.TextValue = textClone.TextValue;
                    return entity.Save();
                }
                return false;
            }
            else
            {
                Text entity = context.Text.New();
                entity.DomainId = textClone.DomainId;
                entity.LanguageId = textClone.LanguageId;
                entity.TextId = textClone.TextId;
                entity.TextValue = textClone.TextValue;
                entity.IsCustoom = true;
                return entity.Save();
            }
        }

        /// <summary>
        /// An opening brace starts a token, characters are appended while inside it, and each
        /// closing brace yields the buffer and resets it. Tokens come out in text order with
        /// duplicates kept. Both validators build their lists with this method and compare only its
        /// outputs.
        /// </summary>
        public static IEnumerable<string> PickupParams(string text)
        {
            var sb = new StringBuilder();
            bool isInParam = false;
            foreach (var c in text)
            {
                if (c == '{')
                {
                    sb = new StringBuilder(c.ToString());
                    isInParam = true;
                }
                if (isInParam)
                    sb.Append(c);
                if (c == '}')
                {
                    sb.Append(c);
                    isInParam = false;
                    yield return sb.ToString();
                    sb = new StringBuilder();
                }
            }
        }

        public static IEnumerable<CultureInfo> GetMsTranslateSupportedCountryList()
        {
            var names = new[]{"ar",
"bg",
"ca",
"zh-CHS",
"zh-CHT",
"cs",
"da",
"nl",
"en",
"et",
"fi",
"fr",
"de",
"el",
"he",
"hi",
"hu",
"id",
"it",
"ja",
"ko",
"lv",
"lt",
"no",
"pl",
"pt",
"ro",
"ru",
"sk",
"sl",
"es",
"sv",
"th",
"tr",
"uk",
"vi"};

// Select is deferred, so new CultureInfo objects are created on every enumeration of the result.
return names.Select(s=> new CultureInfo(s));
        }

        /// <summary>
        /// Compares with the stored original row for the clone's key using ordinal string equality,
        /// so a change of letter case alone counts as changed.
        /// </summary>
        public static bool IsChangedFromOriginal(LanvoToDataContext context, TextClone textClone)
        {
            var original = context.Text.Load(t => t.IsCustoom == "0" &
                    t.LanguageId == textClone.LanguageId &
                    t.DomainId == textClone.DomainId &
                    t.TextId == textClone.TextId).First();

            return original.TextValue != textClone.TextValue;
        }
    }
}
