/*
 * Contract for an object that exposes a built Autofac container and opens child scopes from it.
 */
using System;
using Autofac;

namespace Evvovik
{
    public interface IInstanceManager : IDisposable
    {
        IContainer Container { get; }

        IInstanceManagerScope BeginLifetimeScope();
    }
}
