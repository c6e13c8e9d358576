using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Whether the code runs inside a XAML designer, where view models must not call the server.
    /// </summary>
    public static class DesignHelper
    {
        private static bool? inDesignMode;

        public static bool InDesignMode
        {
            get
            {
                if (!inDesignMode.HasValue)
                {
                    try
                    {
                        inDesignMode = ReadDesignMode();
                    }
                    catch (FileNotFoundException)
                    {
                        // No WPF in this runtime, so no designer either.
                        inDesignMode = false;
                    }
                }
                return inDesignMode.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadDesignMode()
        {
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }
    }
}
