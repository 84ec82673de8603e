/*
 * Creates one instance per requested type on first use with Activator.CreateInstance and returns
 * that cached instance afterwards. Lookup and creation run under one lock, so concurrent first
 * calls get the same object. Constructor arguments matter only on the first call, and a
 * constructor that throws leaves nothing cached.
 */
using System;
using System.Collections.Generic;

namespace Nordevo.Framework.Core
{
    public static class SingletonManager
    {
        private static readonly Dictionary<Type, Object> cache = new Dictionary<Type, object>();

        /// <summary>
        /// 获取单例实现类（含反射机制）
        /// </summary>
        /// <typeparam name="T">TAG</typeparam>
        /// <param name="args">构造函数参数</param>
        /// <returns>单例实现类实例（T泛型）</returns>
        public static T GetInstance<T>(params object[] args)
        {
            Type classType = typeof(T);

            lock (cache)
            {
                if (!cache.ContainsKey(classType))
                {
                    T value = (T)Activator.CreateInstance(classType, args);
                    cache.Add(classType, value);
                }

                return (T)cache[classType];
            }
        }
    }
}
