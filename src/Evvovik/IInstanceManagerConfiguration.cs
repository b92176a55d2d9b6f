/*
 * Fluent contract for setting up and building an instance manager. Callers chain the Use* options,
 * may add registrations through ContainerBuilder or the BeforeCreate event, then call Create to
 * get the manager.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Microsoft.Extensions.Logging;

namespace Evvovik
{
    public interface IInstanceManagerConfiguration
    {
        event EventHandler<InstanceManagerConfigurationEventArgs> BeforeCreate;

        Dictionary<string, object> Items { get; }

        ContainerBuilder ContainerBuilder { get; }

        IInstanceManagerConfiguration UsePublicKeyPinning(string publicKey);

        IInstanceManagerConfiguration UseLoggerFactory(ILoggerFactory loggerFactory);

        IInstanceManagerConfiguration UsePortInfoConnectionTimeout(TimeSpan timeout);

        IInstanceManager Create();
    }
}
