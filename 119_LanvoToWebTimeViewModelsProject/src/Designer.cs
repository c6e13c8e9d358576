/*
 * Reports whether the running Application object is the Blend designer's, working the answer out
 * once and caching it.
 */
using System.Windows;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public static class Designer
    {
        // Detect if Design Mode Active
        private static bool? inDesignMode;

        public static bool IsInDesignMode
        {
            get
            {
                // The first read computes and stores the result, and every later read returns that
                // stored value.
                if (!inDesignMode.HasValue)
                    // true if running in Blend
                    inDesignMode = Application.Current.GetType().FullName == "Microsoft.Expression.Blend.BlendApplication";

                return inDesignMode.Value;
            }
        }
    }
}
