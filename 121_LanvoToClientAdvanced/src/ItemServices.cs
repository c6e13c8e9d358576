/*
 * Registers two service factories with ViewService in a static constructor. The first builds an
 * address resolver chosen by the runtime type of BocifModel.Current, and the second asks that
 * resolver for the menu object. The static properties only look services up, and the static
 * constructor runs before either property is first read.
 */
using System;
using M3.Presentation.ViewModel;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.DataModels;
using ZenvoVo;

namespace LanvoTo.Client.Advanced
{
    public class ItemServices
    {
        static ItemServices()
        {
            // Remoting and REST models each get their own resolver type. Any other model makes the
            // factory return null without configuring anything.
            ViewService.RegisterServiceFactory<IAddressResolver>(() =>
            {
                IAddressResolver resolver = null;
                if (BocifModel.Current is BocifRemotingModel)
                {
                    resolver = new RemotingUriResolver();
                }
                else if (BocifModel.Current is BocifRestModel)
                {
                    resolver = new RestUriResolver();
                }
                else
                {
                    return null;
                }

                resolver.SetBaseUri(BocifModel.Current.Settings.Uri);
                // The last argument is true exactly when Username is null or empty, which matches
                // the Domain choice the session makes.
                resolver.SetCredentials(BocifModel.Current.Settings.Username, BocifModel.Current.Settings.Password, null, String.IsNullOrEmpty(BocifModel.Current.Settings.Username));

                // The session provider is set only when the model has a Notifications object.
                if (BocifModel.Current.Notifications != null)
                {
                    resolver.SetSessionProvider(BocifModel.Current.Notifications.SessionProvider);
                }

                return resolver;
            });

            ViewService.RegisterServiceFactory<IMenu>(() =>
            {
                // This depends on the resolver factory above. It requests an IMenu object at the
                // fixed address string and casts the result.
                return (IMenu)ViewService.GetService<IAddressResolver>()
                                .GetObject(typeof(IMenu), "LanvoTo.zalnebex.se/Menu");
            });
        }

        public static IMenu Menu
        {
            get
            {
                return ViewService.GetService<IMenu>();
            }
        }

        public static IAddressResolver AddressResolver
        {
            get
            {
                return ViewService.GetService<IAddressResolver>();
            }
        }
    }
}
