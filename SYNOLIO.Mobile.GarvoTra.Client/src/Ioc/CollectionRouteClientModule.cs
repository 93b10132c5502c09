/*
 * Autofac module that maps three collection-route interfaces to implementations: route filtering,
 * reasons and incoming route item processing. None is marked SingleInstance, so each resolution
 * gets a new object.
 */
#nullable enable
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route;
using SYNOLIO.Mobile.GarvoTra.Client.Collection.Route.Items;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using Autofac;

namespace SYNOLIO.Mobile.GarvoTra.Client.Ioc;

public class CollectionRouteClientModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        builder
            .RegisterType<CollectionRouteFilterService>()
            .As<ICollectionRouteFilterService>();

        // ReasonHelper is what IReasonsProvider resolves to.
        builder
            .RegisterType<ReasonHelper>()
            .As<IReasonsProvider>();

        builder
            .RegisterType<IncomingRouteItemsProcessor>()
            .As<IIncomingRouteItemsProcessor>();
    }
}
