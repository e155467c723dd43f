// Stand-in for the ForEach extension that `using Npoi.Mapper;` supplies (the Npoi.Mapper package
// is not served).
using System;
using System.Collections.Generic;

namespace Npoi.Mapper
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
