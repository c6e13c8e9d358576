/*
 * Provides two small helpers: an extension that wraps a value in a Nullable or returns null
 * depending on a flag, and a static holder for the current employee's identifier, which is written
 * through SetCurrentEmployee.
 */
using System;
using LanvoTo.WebTime.Bocif;
using Bocif = LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public static class NullableExtensions
    {

        /// <summary>
        /// E.g. 5.ToNullable(true) returns null and 5.ToNullable(false) returns 5.
        /// </summary>
        public static Nullable<T> ToNullable<T>(this T value,bool isNull)
            where T : struct
        {
            if (isNull)
                return null;

            return new Nullable<T>(value);
        }

    }


    public static class CurrentEmployee
    {
        /// <summary>
        /// Shared by the whole process; it stays null until SetCurrentEmployee is called.
        /// </summary>
        private static Identifier id;

        public static void SetCurrentEmployee(Identifier id)
        {
            CurrentEmployee.id = id;
        }

        public static Identifier Id
        {
            get
            {
                return id;
            }
        }

    }

}
