// Stand-in for MonoMod's runtime hooks: a hook is kept in a list, and only the game stand-in's hookable methods (SkinDef.Apply, Language.LoadStrings) run through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
	public class Hook
	{
		readonly MethodBase from;
		readonly Delegate to;

		/// <summary>
		/// Constructing only stores the hook here; MonoMod applies a new Hook at once by default,
		/// but here only Apply installs it.
		/// </summary>
		public Hook(MethodBase from, Delegate to)
		{
			this.from = from;
			this.to = to;
		}

		public void Apply() => HookGen.HookEndpointManager.Add(from, to);
	}
}

namespace MonoMod.RuntimeDetour.HookGen
{
	public static class HookEndpointManager
	{
		static readonly List<KeyValuePair<MethodBase, Delegate>> hooks = new List<KeyValuePair<MethodBase, Delegate>>();

		public static void Add(MethodBase method, Delegate hookDelegate) => hooks.Add(new KeyValuePair<MethodBase, Delegate>(method, hookDelegate));

		internal static Action<T> Chain<T>(MethodBase method, Action<T> body)
		{
			foreach (var hook in hooks.Where(h => h.Key == method).Select(h => (Action<Action<T>, T>)h.Value))
			{
				var orig = body;
				body = self => hook(orig, self);
			}
			return body;
		}

		internal static Action<T1, T2> Chain<T1, T2>(MethodBase method, Action<T1, T2> body)
		{
			foreach (var hook in hooks.Where(h => h.Key == method).Select(h => (Action<Action<T1, T2>, T1, T2>)h.Value))
			{
				var orig = body;
				body = (self, arg) => hook(orig, self, arg);
			}
			return body;
		}
	}
}
