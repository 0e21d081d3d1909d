/*
 * Stand-in for the framework's WorkItem model: a root work item with a service collection that the
 * host fills and Globals.Init reads.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Framework.WorkItemModel
{
    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void Add<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        /// <summary>Null when no service of that type was added.</summary>
        public T Get<T>()
        {
            return Get<T>(false);
        }

        /// <summary>With ensureExists, a missing service throws.</summary>
        public T Get<T>(bool ensureExists)
        {
            object service;
            if (_services.TryGetValue(typeof(T), out service))
            {
                return (T)service;
            }
            if (ensureExists)
            {
                throw new InvalidOperationException("Service " + typeof(T).FullName + " is not available.");
            }
            return default(T);
        }
    }

    public class WorkItem
    {
        private readonly ServiceCollection _services = new ServiceCollection();

        public ServiceCollection Services
        {
            get { return _services; }
        }
    }
}
