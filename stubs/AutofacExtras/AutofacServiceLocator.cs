// Stand-in of Autofac.Extras.CommonServiceLocator: the common service locator answered by an Autofac container.
using Autofac;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext container;

        /// <summary>
        /// A null container is accepted here without a check, unlike Autofac's class, which throws
        /// ArgumentNullException.
        /// </summary>
        public AutofacServiceLocator(IComponentContext container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? container.Resolve(serviceType) : container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return (IEnumerable<object>)container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
        }
    }
}
