/*
 * Exposes item, item-description and menu components over HTTP. When the master reports an HTTP
 * prefix, secondStart starts a BocifHttpServer under that prefix plus "items/", with this class as
 * the request handler. Each request URL is parsed into an ItemsQuery: ItemsUri picks the
 * component, InterfaceName the interface and InterfaceMethod the call. Request bodies are read as
 * XML, and results are written back as XML through ItemsSerializer. setup must run before
 * secondStart, because secondStart uses the prefix and the domain-authentication flag that setup
 * stores. Response bodies are written through a deferred action, after the status code has been
 * set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using System.Net;
using System.Xml.Serialization;
using System.IO.Compression;
using PRITANEX.Shared.Remoting;
using LanvoTo.Bocif.Server;
using PRITANEX.Shared.Items;
using PRITANEX.Logger;

namespace LanvoTo.Component.Organization.Items
{
    public class ItemTransferService : ComponentBase, IComponentControl, IBocifHttpHandler
    {

        /// <summary>
        /// The full listener prefix ending in "items/", or null or empty when the master has none.
        /// In that case no server is started.
        /// </summary>
        private string prefix;
        private ItemsQueryParser parser;
        private ItemsSerializer serializer;
        private BocifHttpServer httpServer;
        private IAuthenticationProvider authenticationProvider;
        private bool domainAuthentication;

        private static readonly Log log = LogHandler.CreateLogger("bocif.items");
        
        public ItemTransferService()
            : base("ItemTransferService", Type.Other, 0, 0)
        {

        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters)
        {
            this.prefix = master.getHttpPort();

            if (!string.IsNullOrEmpty(this.prefix))
            {
                this.prefix += "items/";
            }

            this.domainAuthentication = master.getIsDomainAuth();

            base.setup(master, cm, logLevel, logMask, parameters);
        }

        public override void secondStart()
        {
            // The provider has to be fetched before StartServer, which passes it to the
            // authorizer.
            this.authenticationProvider = (IAuthenticationProvider)this.getLocalComponent(typeof(IAuthenticationProvider));

            // Only start server if prefix is available
            if (!string.IsNullOrEmpty(this.prefix) && BocifHttpServer.IsSupported)
            {                
                // StartServer logs its own failures, so base.start below still runs if the server
                // cannot start.
                this.StartServer();
            }

            // The component starts whether or not an HTTP server is running.
            base.start();
        }

        public override void stop(bool forced)
        {
            // The server is null when no HTTP prefix is configured.
            if (this.httpServer != null)
            {
                this.httpServer.Stop();
            }

            base.stop(forced);
        }

        /// <summary>
        /// Builds the parser, serializer, authorizer and server from the stored prefix. If the
        /// prefix has a scheme other than http or https, the ItemsQueryParser constructor throws.
        /// The error is then only logged, and httpServer stays null, which stop checks for.
        /// </summary>
        private void StartServer()
        {
            try
            {
                this.parser = new ItemsQueryParser(this.prefix);
                this.serializer = new ItemsSerializer();

                // The authorizer receives the authentication provider, the domain flag, a TimeSpan
                // of five seconds and a case-insensitive invariant comparer. How these are applied
                // is decided inside BocifHttpAuthorizer.
                var authorizer = new BocifHttpAuthorizer(
                    this.authenticationProvider,
                    this.domainAuthentication,
                    TimeSpan.FromSeconds(5.0),
                    StringComparer.InvariantCultureIgnoreCase
                );

                this.httpServer = new BocifHttpServer("Items", this.prefix);
                this.httpServer.Authorizer = authorizer;
                this.httpServer.Handler = this;
                this.httpServer.FinalizeContexts = true;
                this.httpServer.LogRequests = true;
                this.httpServer.Start();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Error starting HTTP Server with prefix {0}.", this.prefix), ex);
            }
        }

        /// <summary>
        /// Called by the server for each request. A URL the parser cannot handle gets 400, for
        /// example a path shorter than the prefix path, which makes Substring throw. Errors inside
        /// the component call are turned into 500 by HandleItemsQuery itself.
        /// </summary>
        public void ProcessRequest(HttpListenerContext context, Uri url)
        {
            HttpStatusCode statusCode = HttpStatusCode.InternalServerError;
            Action deferredOutput = null;

            try
            {
                ItemsQuery query = this.parser.Parse(context.Request.Url);

                statusCode = this.HandleItemsQuery(query, context.Request, context.Response, out deferredOutput);
            }
            catch (Exception)
            {
                statusCode = HttpStatusCode.BadRequest;
            }

            // The status code is set before any body is written, because HttpListener sends the
            // headers as soon as output starts.
            context.Response.StatusCode = (int)statusCode;

            if (deferredOutput != null)
            {
                // The body length is not known until serialization runs, so the response is sent
                // chunked.
                context.Response.SendChunked = true;
                deferredOutput();
            }
        }

        /// <summary>
        /// Returns the HTTP status and sets deferredOutput to an action that writes the body. The
        /// caller runs that action after setting the status. A null action means an empty body.
        /// </summary>
        private HttpStatusCode HandleItemsQuery(ItemsQuery query, HttpListenerRequest request, HttpListenerResponse response, out Action deferredOutput)
        {
            deferredOutput = null;

            try
            {
                if (string.IsNullOrEmpty(query.ItemsUri))
                {
                    return HttpStatusCode.BadRequest;
                }

                object output = null;
                // Interface and method names are matched exactly against these lower-case strings.
                // For example, interface "iitem" with method "getitems" calls GetItems with no
                // request body. Only the methods with a predicate or item argument read the body.
                // Any unknown name returns 400.
                switch (query.InterfaceName)
                {
                    case "iitem":
                        var item = this.getComponent<IItem>(query.ItemsUri);
                        // An ItemsUri that resolves to no component gives 400, the same as a
                        // malformed query.
                        if (item == null)
                            return HttpStatusCode.BadRequest;

                        switch (query.InterfaceMethod)
                        {
                            case "getitems":
                                output = item.GetItems();
                                break;
                            case "getitemswithpredicate":
                                output = item.GetItems(this.serializer.DeserializeRequest<PredicateItem>(request));
                                break;
                            case "getitemswithpredicatelist":
                                output = item.GetItems(this.serializer.DeserializeRequest<List<PredicateItem>>(request));
                                break;
                            case "getitemscount":
                                output = item.GetItemsCount();
                                break;
                            case "getitemscountwithpredicate":
                                output = item.GetItemsCount(this.serializer.DeserializeRequest<PredicateItem>(request));
                                break;
                            case "getitemscountwithpredicatelist":
                                output = item.GetItemsCount(this.serializer.DeserializeRequest<List<PredicateItem>>(request));
                                break;
                            case "dostuff":
                                // dostuff is the only call that also passes the InterfaceAction
                                // part of the query.
                                output = item.DoStuff(query.InterfaceAction, this.serializer.DeserializeRequest<PredicateItem>(request));
                                break;

                            case "add":
                                output = item.Add(this.serializer.DeserializeRequest<Item>(request));
                                break;
                            case "new":
                                output = item.New();
                                break;
                            case "newcopy":
                                output = item.NewCopy(this.serializer.DeserializeRequest<PredicateItem>(request));
                                break;
                            case "print":
                                output = item.Print(this.serializer.DeserializeRequest<PredicateItem>(request));
                                break;
                            // update and delete produce no output, so they answer 200 with no
                            // body.
                            case "update":
                                item.Update(this.serializer.DeserializeRequest<Item>(request));
                                break;
                            case "delete":
                                item.Delete(this.serializer.DeserializeRequest<Item>(request));
                                break;
                            default:
                                return (HttpStatusCode.BadRequest);
                        }
                        break;
                    case "iitemdescription":
                        var itemDesc = this.getComponent<IItemDescription>(query.ItemsUri);
                        if (itemDesc == null)
                            return HttpStatusCode.BadRequest;
                        if (query.InterfaceMethod != "getitemdescription")
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        output = itemDesc.GetItemDescription();
                        break;
                    case "imenu":
                        var menu = this.getComponent<IMenu>(query.ItemsUri);
                        if (menu == null)
                            return HttpStatusCode.BadRequest;
                        if (query.InterfaceMethod != "getmenu")
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        output = menu.GetMenu();
                        break;
                    default:
                        return HttpStatusCode.BadRequest;
                }

                // A null result from the component leaves deferredOutput null, so the response has
                // no body and is not chunked.
                if (output != null)
                {
                    // If Accept-Encoding names none of gzip, deflate or identity,
                    // SerializeResponse throws. The catch below then calls SerializeResponse again
                    // with the same header, which throws again into ProcessRequest, and the client
                    // gets 400.
                    deferredOutput = this.serializer.SerializeResponse(output, response, request.Headers["Accept-Encoding"]);
                }

                return HttpStatusCode.OK;
            }
            catch (Exception exp)
            {
                // Any failure from deserializing the body or from the component is sent back as a
                // serialized TSException, with status 500.
                deferredOutput = this.serializer.SerializeResponse(TSException.FromException(exp), response, request.Headers["Accept-Encoding"]);
                return HttpStatusCode.InternalServerError;
            }
        }
    }
}
