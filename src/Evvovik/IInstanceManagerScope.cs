/*
 * Contract for a disposable wrapper around one Autofac lifetime scope.
 */
using System;
using Autofac;

namespace Evvovik
{
    public interface IInstanceManagerScope : IDisposable
    {
        ILifetimeScope Scope { get; }
    }
}
