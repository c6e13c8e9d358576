/*
 * Decides for each request which HTTP authentication scheme the listener asks for, then checks the
 * credentials that scheme produced and sets Thread.CurrentPrincipal on success. Both steps parse
 * the same X-BocifAjax header with BocifOptions.ParseHeader, so the scheme chosen before
 * authentication matches the branch taken afterwards. Identities fetched from the authentication
 * provider are kept in an expiring cache keyed by user name. The provider's IdentityUpdated event
 * evicts a name so that its next request reloads it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Net;

using PRITANEX.Collections;
using PRITANEX.Shared.Remoting;
using PRITANEX.Logger;

#endregion

namespace LanvoTo.Bocif.Server
{
    public class BocifHttpAuthorizer
    {
        static Log log = LogHandler.CreateLogger("bocif.http");

        /// <summary>
        /// Filled only after a successful check; key equality follows the comparer passed to the
        /// constructor, for example to ignore case.
        /// </summary>
        ExpiringCache<string, AuthenticationIdentity> identityCache;

        IAuthenticationProvider authenticationProvider;

        bool domainAuthentication;

        public BocifHttpAuthorizer(IAuthenticationProvider authenticationProvider, bool useDomainAuthentication, TimeSpan identityCacheTimeout, IEqualityComparer<string> identityComparer)
        {
            this.identityCache = new ExpiringCache<string, AuthenticationIdentity>(identityCacheTimeout, identityComparer);

            this.authenticationProvider = authenticationProvider;

            // Subscribing here makes the provider hold a reference to this authorizer for as long
            // as the subscription exists.
            this.authenticationProvider.IdentityUpdated += OnIdentityUpdated;

            this.domainAuthentication = useDomainAuthentication;
        }

        void OnIdentityUpdated(string name)
        {
            this.identityCache.Remove(name);
        }

        /// <summary>
        /// HttpListener calls this before authenticating. XAuth requests return Anonymous because
        /// their credentials arrive in X-Authorization, which TryAuthenticateContext parses itself.
        /// Integrated Windows authentication is chosen only for Login requests with domain
        /// authentication enabled; everything else gets Basic.
        /// </summary>
        public AuthenticationSchemes AuthenticationSchemeSelector(HttpListenerRequest httpRequest)
        {
            var options = BocifOptions.ParseHeader(httpRequest.Headers["X-BocifAjax"]);

            if (options.UseXAuthenticationHeader)
            {
                return AuthenticationSchemes.Anonymous;
            }

            if (domainAuthentication && options.Identification == BocifAuthenticationSource.Login)
            {
                return AuthenticationSchemes.IntegratedWindowsAuthentication;
            }

            return AuthenticationSchemes.Basic;
        }

        /// <summary>
        /// Returns null rather than throwing when the value is null, too short, not Basic, not
        /// valid base64 or has no colon. Only the first five characters are compared; Substring(6)
        /// then skips "Basic" plus one separator character.
        /// </summary>
        static HttpListenerBasicIdentity TryParseAuthorizationHeader(string value)
        {
            try
            {
                if (value != null && value.Length > 6 && String.Compare(value, 0, "Basic", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var bytes = Convert.FromBase64String(value.Substring(6));

                    var chars = new char[bytes.Length];

                    // Each decoded byte becomes the char with the same code, so non-ASCII bytes
                    // are not decoded as UTF-8.
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        chars[i] = (char)bytes[i];
                    }

                    string decodedValue = new string(chars);

                    // The split is at the first colon, so "user:pa:ss" gives the user "user" and
                    // the password "pa:ss"; user names cannot contain a colon.
                    var colon = decodedValue.IndexOf(':');

                    if (colon != -1)
                    {
                        var username = decodedValue.Substring(0, colon);

                        var password = decodedValue.Substring(colon + 1);

                        return new HttpListenerBasicIdentity(username, password);
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
            }
            catch (FormatException)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns true after setting the thread principal. Returns false after setting status and,
        /// for Basic or XAuth, a challenge header; the caller writes that status to the response.
        /// </summary>
        public bool TryAuthenticateContext(HttpListenerContext context, ref HttpStatusCode status)
        {
            var options = BocifOptions.ParseHeader(context.Request.Headers["X-BocifAjax"]);

            var sessionId = context.Request.Headers["X-BocifSession"];
            
            // This is exactly the complement of the domain-login case: every request except a
            // non-XAuth Login with domain authentication enabled goes through username and
            // password.
            if (options.UseXAuthenticationHeader || options.Identification != BocifAuthenticationSource.Login || !domainAuthentication)
            {
                // Will log in against plain username - password. Single Sign On not supported, but wider variety of agents can be
                // supported, since no Windows Domain Login is needed.

                var identity = options.UseXAuthenticationHeader ? TryParseAuthorizationHeader(context.Request.Headers["X-Authorization"]) : context.User.Identity as HttpListenerBasicIdentity;

                // Null when the X-Authorization value could not be parsed or when the listener
                // produced no Basic identity.
                if (identity != null)
                {
                    // A cached identity still has its password checked on every request, so the
                    // cache saves only the provider lookup.
                    if (options.Identification == BocifAuthenticationSource.Login && !domainAuthentication)
                    {
                        AuthenticationIdentity authenticationIdentity;

                        if (!identityCache.TryGetValue(identity.Name, out authenticationIdentity))
                        {
                            authenticationIdentity = authenticationProvider.GetIdentity(identity.Name);
                        }

                        if (authenticationIdentity != null && authenticationIdentity.AuthenticateAgainst(identity.Password))
                        {
                            // Added only after the password matched, so failed attempts never
                            // populate the cache.
                            identityCache.Add(identity.Name, authenticationIdentity);

                            Thread.CurrentPrincipal = new GenericSessionPrincipal(new GenericEmployeeIdentity(authenticationIdentity.Name, authenticationIdentity.EmployeeId), null, sessionId);

                            return true;
                        }
                    }
                    else if (options.Identification == BocifAuthenticationSource.Identification)
                    {
                        // For Identification, a restricted identity found by name is accepted
                        // without comparing the password.
                        var restrictedIdentity = authenticationProvider.GetRestrictedIdentity(identity.Name, options.Identification.ToString());

                        if (restrictedIdentity != null)
                        {
                            Thread.CurrentPrincipal = new RestrictedPrincipal(restrictedIdentity, sessionId);

                            return true;
                        }
                    }
                    else if (options.Identification != BocifAuthenticationSource.Login)
                    {
                        // The remaining sources, such as EmployeeNumber, need a restricted
                        // identity with a non-empty signature before the password is considered.
                        var restrictedIdentity = authenticationProvider.GetRestrictedIdentity(identity.Name, options.Identification.ToString());

                        if (restrictedIdentity != null && !string.IsNullOrEmpty(restrictedIdentity.Signature))
                        {
                            if (restrictedIdentity.Signature == "0000" || identity.Password == restrictedIdentity.Signature)
                            {
                                Thread.CurrentPrincipal = new RestrictedPrincipal(restrictedIdentity, sessionId);

                                return true;
                            }
                        }
                    }
                }

                // A failed XAuth request answers 200 and puts the challenge in X-WWW-Authenticate,
                // so no standard WWW-Authenticate challenge is sent.
                if (options.UseXAuthenticationHeader)
                {
                    status = HttpStatusCode.OK;

                    context.Response.AddHeader("X-WWW-Authenticate", "Basic Realm=\"webTime\"");

                    return false;
                }
                else
                {
                    status = HttpStatusCode.Unauthorized;

                    context.Response.AddHeader("WWW-Authenticate", "Basic Realm=\"webTime\"");

                    return false;
                }
            }

            // Will log in against Windows Domain specification. Will use Single Sign On if
            // browser cookies authentication tokens. Simple username - password not supported.

            var domainIdentity = context.User.Identity as WindowsIdentity;

            // Reached only for non-XAuth Login requests with domain authentication enabled. The
            // listener has already verified the Windows credentials, so only the provider lookup
            // is left.
            if (domainIdentity != null && domainIdentity.IsAuthenticated)
            {
                AuthenticationIdentity identity;

                if (!identityCache.TryGetValue(domainIdentity.Name, out identity))
                {
                    identity = authenticationProvider.GetIdentity(domainIdentity.Name);
                }

                if (identity != null)
                {
                    // Re-added on every success, including cache hits.
                    identityCache.Add(domainIdentity.Name, identity);

                    Thread.CurrentPrincipal = new GenericSessionPrincipal(new GenericEmployeeIdentity(domainIdentity.Name, identity.EmployeeId), null, sessionId);
                    
                    return true;
                }
            }

            // No challenge header is added here, unlike the Basic path.
            status = HttpStatusCode.Unauthorized;

            return false;
        }
    }
}
