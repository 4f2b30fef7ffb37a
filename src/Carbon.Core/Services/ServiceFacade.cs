/*
 * Keeps one static registry of services keyed by registered type, plus each distinct instance in
 * registration order. SetUp uses reflection to call Bind for every IUse<X> an instance implements,
 * passing the service registered as X, and records the matching Unbind. It then orders instances
 * so that dependencies come first and calls ISetUp.SetUp in that order. Update ticks IUpdate
 * services in the same order. TearDown reverses the order, then runs the recorded Unbinds and
 * empties everything. All services must be registered before SetUp, because an unregistered
 * dependency throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Carbon.Core.Services
{
    // The service registry: binds IUse<T> dependencies, sets services up in dependency order, ticks and tears them down.
    public static class ServiceFacade
    {
        /// <summary>
        /// Holds enough to call Unbind later with the same service that Bind received.
        /// </summary>
        private readonly record struct Binding(object User, MethodInfo Unbind, object Service);

        private static readonly Dictionary<Type, object> sServices = new Dictionary<Type, object>();
        private static readonly List<object> sInstances = new List<object>();
        private static readonly List<object> sSetUpOrder = new List<object>();
        private static readonly List<Binding> sBindings = new List<Binding>();

        public static void Register<T>(T service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            // Registering the same type again replaces the earlier service. One instance
            // registered under two types is listed once, so it is set up only once.
            sServices[typeof(T)] = service;
            if (!sInstances.Exists(instance => ReferenceEquals(instance, service)))
            {
                sInstances.Add(service);
            }
        }

        public static T Get<T>()
        {
            if (!TryGet(out T service))
            {
                throw new InvalidOperationException($"No service registered as {typeof(T).FullName}.");
            }

            return service;
        }

        public static bool TryGet<T>(out T service)
        {
            if (sServices.TryGetValue(typeof(T), out var found))
            {
                service = (T)found;
                return true;
            }

            service = default;
            return false;
        }

        public static void SetUp()
        {
            foreach (var instance in sInstances)
            {
                var type = instance.GetType();
                foreach (var use in UsedInterfaces(type))
                {
                    var service = Dependency(instance, use);
                    // The interface map pairs each IUse<X> method with the instance's implementing
                    // method, which also finds explicit interface implementations.
                    var map = type.GetInterfaceMap(use);
                    var bind = Array.IndexOf(map.InterfaceMethods, use.GetMethod(nameof(IUse<object>.Bind)));
                    var unbind = Array.IndexOf(map.InterfaceMethods, use.GetMethod(nameof(IUse<object>.Unbind)));
                    Invoke(map.TargetMethods[bind], instance, service);
                    sBindings.Add(new Binding(instance, map.TargetMethods[unbind], service));
                }
            }

            sSetUpOrder.Clear();
            // Visited compares by reference. In a cycle where A uses B and B uses A, visiting A
            // adds B first and then A, so B comes before A even though B uses A.
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var instance in sInstances)
            {
                Visit(instance, visited);
            }

            // Binding finishes for all instances before any SetUp runs, so each SetUp already has
            // its dependencies.
            foreach (var instance in sSetUpOrder)
            {
                (instance as ISetUp)?.SetUp();
            }
        }

        public static void Update()
        {
            foreach (var instance in sSetUpOrder)
            {
                (instance as IUpdate)?.Update();
            }
        }

        public static void TearDown()
        {
            try
            {
                // Reverse order tears down users before the services they depend on.
                for (var i = sSetUpOrder.Count - 1; i >= 0; --i)
                {
                    (sSetUpOrder[i] as ISetUp)?.TearDown();
                }

                // Unbinds run only after every TearDown, in the order the Binds were called.
                foreach (var binding in sBindings)
                {
                    Invoke(binding.Unbind, binding.User, binding.Service);
                }
            }
            finally
            {
                // The registry is emptied even when a tear-down throws.
                sBindings.Clear();
                sSetUpOrder.Clear();
                sInstances.Clear();
                sServices.Clear();
            }
        }

        // Depth-first: an instance's IUse<X> dependencies come before it.
        private static void Visit(object instance, HashSet<object> visited)
        {
            if (!visited.Add(instance))
            {
                return;
            }

            foreach (var use in UsedInterfaces(instance.GetType()))
            {
                Visit(Dependency(instance, use), visited);
            }

            sSetUpOrder.Add(instance);
        }

        private static void Invoke(MethodInfo method, object target, object argument)
        {
            // DoNotWrapExceptions lets a Bind or Unbind exception surface as itself instead of as
            // a TargetInvocationException.
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new[] { argument }, null);
        }

        private static IEnumerable<Type> UsedInterfaces(Type type)
        {
            return type.GetInterfaces().Where(use => use.IsGenericType && use.GetGenericTypeDefinition() == typeof(IUse<>));
        }

        private static object Dependency(object instance, Type use)
        {
            var serviceType = use.GetGenericArguments()[0];
            if (!sServices.TryGetValue(serviceType, out var service))
            {
                throw new InvalidOperationException(
                    $"{instance.GetType().Name} uses {serviceType.FullName}, which is not registered.");
            }

            return service;
        }
    }
}
