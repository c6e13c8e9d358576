/*
 * Turns the semicolon-separated X-BocifAjax header into two settings: whether credentials come
 * from X-Authorization, and which identification source applies. A missing or empty header, or one
 * with unrecognised options, leaves the defaults of Login and false.
 */
#region Using Directives

using System;

using PRITANEX.Collections;

#endregion

namespace LanvoTo.Bocif.Server
{
    public enum BocifAuthenticationSource
    {
        Login, EmployeeNumber, Identification
    }

    public class BocifOptions
    {
        static EnumParser<BocifAuthenticationSource> enumParser = new EnumParser<BocifAuthenticationSource>(false);

        public static BocifOptions ParseHeader(string header)
        {
            BocifAuthenticationSource identification = BocifAuthenticationSource.Login;

            bool useXAuthHeader = false;

            if (!String.IsNullOrEmpty(header))
            {
                var options = header.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var option in options)
                {
                    // Options are neither trimmed nor matched exactly: " XAuth=true" with a
                    // leading space does not match, and "XAuth=trueX" does. For example,
                    // "XAuth=true;Identification=EmployeeNumber" sets both settings.
                    if (String.Compare(option, 0, "XAuth=true", 0, "XAuth=true".Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        useXAuthHeader = true;
                    }
                    else if (String.Compare(option, 0, "Identification=", 0, "Identification=".Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Each Identification option writes to the same variable, so the last one
                        // processed decides the result.
                        enumParser.TryParse(option.Substring("Identification=".Length), out identification);
                    }
                }

            }
            return new BocifOptions { Identification = identification, UseXAuthenticationHeader = useXAuthHeader };
        }

        public bool UseXAuthenticationHeader { get; private set; }
        public BocifAuthenticationSource Identification { get; private set; }
    }
}
