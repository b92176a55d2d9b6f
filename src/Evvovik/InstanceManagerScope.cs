/*
 * Wraps one Autofac lifetime scope. Callers resolve services through Scope and release the scope's
 * instances by disposing the wrapper.
 */
using System;
using Autofac;

namespace Evvovik
{
    public class InstanceManagerScope : IInstanceManagerScope
    {
        public ILifetimeScope Scope { get; }

        public InstanceManagerScope(ILifetimeScope scope)
        {
            if (scope == null)
                throw new ArgumentNullException(nameof(scope));

            Scope = scope;
        }

        public void Dispose()
        {
            Scope.Dispose();
        }
    }
}
