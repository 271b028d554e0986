/*
 * Resolves a type from its simple name, matched case-insensitively, and caches what it finds.
 * FindType tries the cache, then the System namespace, then this assembly and the calling one.
 * FindUIType falls back further to loaded assemblies named UI.*, and then to UI.*.dll files in the
 * application directory, loading those not yet loaded. Names that are not found are never cached,
 * so each miss searches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Modules.Core
{
	public static class TypeResolver
	{
		/// <summary>
		/// Keys are compared ignoring case, so string and String share one entry.
		/// </summary>
		private static Dictionary<string, Type> foundCache = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

		private static void AddToCache(string name, Type type)
		{
			foundCache[name] = type;
			// The full name is stored as well, so a later lookup by full name is answered from the
			// cache.
			foundCache[type.FullName] = type;
		}

		private static Type GetFromCache(string name)
		{
			Type type = null;
			if (foundCache.TryGetValue(name, out type))
				return type;
			return null;
		}
		
		private static Type FindType(string typeName, IEnumerable<Assembly> assemblies)
		{
			// Returns the first type whose simple name matches, in assembly order, so when two
			// assemblies define the same name the earlier assembly wins.
			foreach (Assembly assembly in assemblies)
				foreach (Type type in assembly.GetTypes())
					if (type.Name.Equals(typeName, StringComparison.InvariantCultureIgnoreCase))
						return type;
			return null;
		}

		public static Type FindType(string typeName)
		{
			Type type = GetFromCache(typeName);
			if (type != null)
				return type;

			// For example, int32 becomes System.int32, which the ignore-case lookup resolves to
			// System.Int32.
			type = Type.GetType("System." + typeName, false, true);
			if (type != null)
			{
				AddToCache(typeName, type);
				return type;
			}

			Assembly callingAssembly = Assembly.GetCallingAssembly();
			Assembly thisAssembly = typeof(TypeResolver).Assembly;
				
			List<Assembly> assemblies = new List<Assembly>(4);
			assemblies.Add(thisAssembly);
			if (callingAssembly != thisAssembly)
				assemblies.Add(callingAssembly);

			type = FindType(typeName, assemblies);

			if (type != null)
				AddToCache(typeName, type);

			return type;
		}

		public static Type FindUIType(string typeName)
		{
			Type type = FindType(typeName);
			if (type != null)
				return type;

			// find in current domain
			var allAssemblies = 
				from assembly in AppDomain.CurrentDomain.GetAssemblies()
				where assembly.FullName.StartsWith("UI.", StringComparison.OrdinalIgnoreCase)
				select assembly;

			HashSet<Assembly> uiAssemblies = new HashSet<Assembly>(allAssemblies);
			type = FindType(typeName, uiAssemblies);
			if (type != null)
			{
				AddToCache(typeName, type);
				return type;
			}

			// find in app directory

			List<Assembly> modulesAssemblies = new List<Assembly>();

			string[] uiDlls = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "UI.*.dll", SearchOption.TopDirectoryOnly);
			foreach (string uiDll in uiDlls)
			{
				string assemblyName = Path.GetFileNameWithoutExtension(uiDll);

				// Matching by simple name skips DLLs already searched in the previous step.
				var foundAssembly = uiAssemblies.Any(assembly => assembly.GetName().Name.Equals(assemblyName, StringComparison.OrdinalIgnoreCase));
				if (!foundAssembly)
				{
					// Loading by name throws if the assembly cannot be loaded, and that exception
					// is not caught here.
					Assembly assembly = AppDomain.CurrentDomain.Load(assemblyName);
					modulesAssemblies.Add(assembly);
				}
			}

			type = FindType(typeName, modulesAssemblies);

			if (type != null)
				AddToCache(typeName, type);

			return type;
		}
	}
}
