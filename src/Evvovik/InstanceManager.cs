/*
 * Wraps a built Autofac container and hands out child lifetime scopes wrapped in
 * InstanceManagerScope. Disposing this object disposes the container.
 */
using System;
using Autofac;

namespace Evvovik
{
    public class InstanceManager : IInstanceManager
    {
        public IContainer Container
        {
            get;
        }

        public InstanceManager(IContainer container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            Container = container;
        }

        /// <summary>
        /// Each call opens a new child scope; the caller owns the returned wrapper and must dispose
        /// it.
        /// </summary>
        public IInstanceManagerScope BeginLifetimeScope()
        {
            return new InstanceManagerScope(Container.BeginLifetimeScope());
        }

        public void Dispose()
        {
            Container.Dispose();
        }
    }
}
