/*
 * Temporarily gives the current thread a "system" role while keeping its identity; disposing the
 * returned scope restores the previous principal, so it belongs in a using block.
 */
using System;
using System.Security.Principal;
using System.Threading;

namespace LanvoTo.Bocif
{
    public static class Principal
    {
        public static IDisposable ImpersonateSystem()
        {
            var scope = new PrincipalScope { Previous = Thread.CurrentPrincipal };
            Thread.CurrentPrincipal = new GenericPrincipal(Thread.CurrentPrincipal.Identity, new[] { "system" });

            return scope;
        }

        private class PrincipalScope : IDisposable
        {
            public IPrincipal Previous;

            void IDisposable.Dispose()
            {
                Thread.CurrentPrincipal = Previous;
            }
        }
    }
}
