/*
 * Builds one new object of each concrete class in this assembly that can be assigned to the
 * requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GALVAFEN.VALREVIOUserControl
{
    static class ReflectionHelper
    {
        public static IEnumerable<T> CreateAllInstancesOf<T>()
        {
            // Runs lazily, so every enumeration creates fresh instances; a matching class with no
            // public parameterless constructor makes Activator throw during enumeration.
            return typeof(ReflectionHelper).Assembly.GetTypes()
                .Where(t=>typeof(T).IsAssignableFrom(t))
                .Where(t=>!t.IsAbstract && t.IsClass)
                .Select(t=>(T)Activator.CreateInstance(t));
        }

    }
}
