/*
 * Typed GetService looks up typeof(T), returning default(T) when nothing is registered, otherwise
 * casting the service to T.
 */
using System;

namespace ElvaRia.Desktop {
    public static class IServiceProviderExtension {
        public static T GetService<T>(this IServiceProvider provider) {
            object service = provider.GetService(typeof(T));
            if (service == null)
                return default(T);

            return (T)service;
        }
    }
}
