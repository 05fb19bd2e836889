/*
 * Keeps one service object per type in a static dictionary; adding another under the same type
 * replaces it.
 */
using System;
using System.Collections.Generic;

namespace Snippets
{
	public static class ServiceManager
	{
		static Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static void ClearServices()
		{
			services.Clear();
		}

		public static void AddService<T>(T service)
		{
			services[typeof(T)] = service;
		}

		public static T GetService<T>()
		{
			object s;
			services.TryGetValue(typeof(T), out s);
			// A type with nothing registered gives null here.
			return (T)s;
		}
	}
}
