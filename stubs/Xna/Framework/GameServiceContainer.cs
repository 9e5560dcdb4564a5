// Stand-in for XNA 3.1's GameServiceContainer (Microsoft.Xna.Framework): services by type; adding a type twice
// throws ArgumentException.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            lock (services)
            {
                services.Add(type, provider);
            }
        }

        public object GetService(Type type)
        {
            object provider;
            lock (services)
            {
                services.TryGetValue(type, out provider);
            }
            return provider;
        }
    }
}
