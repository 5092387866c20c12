// Stand-in for MonoMod's HookGen endpoint manager: hooks on instance methods with no arguments that
// return void, detoured for real through Harmony. Harmony has no netstandard2.0 build, so the
// netstandard2.0 build of this file, which the plugin compiles against, cannot detour.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
#if NET
using HarmonyLib;
#endif

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
#if NET
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
#endif
        private static readonly Dictionary<MethodBase, List<Delegate>> hooksByMethod = new Dictionary<MethodBase, List<Delegate>>();
        private static readonly MethodInfo typedMethod = typeof(HookEndpointManager).GetMethod(nameof(Typed), BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Set while orig runs the method, so that its next call runs the original body.
        /// </summary>
        [ThreadStatic]
        private static bool runOriginal;

        /// <summary>
        /// From now on every call of the method runs the hook, given orig, a delegate that runs
        /// what the call ran before (the original body or the hook added before), and self.
        /// </summary>
        public static void Add(MethodBase method, Delegate hook)
        {
            if (!hooksByMethod.TryGetValue(method, out List<Delegate> hooks))
            {
                hooksByMethod[method] = hooks = new List<Delegate>();
#if NET
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
#else
                throw new PlatformNotSupportedException("Hooks detour through Harmony, which needs the net10.0 build.");
#endif
            }
            hooks.Add(hook);
        }

        /// <summary>
        /// Takes off the last hook equal to the given one.
        /// </summary>
        public static void Remove(MethodBase method, Delegate hook)
        {
            if (hooksByMethod.TryGetValue(method, out List<Delegate> hooks))
            {
                int index = hooks.LastIndexOf(hook);
                if (index >= 0)
                {
                    hooks.RemoveAt(index);
                }
            }
        }

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            if (runOriginal)
            {
                runOriginal = false;
                return true;
            }
            List<Delegate> hooks = hooksByMethod[__originalMethod];
            if (hooks.Count == 0)
            {
                return true;
            }
            Run(hooks.ToArray(), hooks.Count - 1, __originalMethod, __instance);
            return false;
        }

        private static void Run(Delegate[] hooks, int index, MethodBase method, object self)
        {
            try
            {
                if (index < 0)
                {
                    runOriginal = true;
                    method.Invoke(self, null);
                    return;
                }
                Type selfType = hooks[index].GetType().GetMethod("Invoke").GetParameters()[1].ParameterType;
                Action<object> orig = origSelf => Run(hooks, index - 1, method, origSelf);
                Delegate typedOrig = (Delegate)typedMethod.MakeGenericMethod(selfType).Invoke(null, new object[] { orig });
                hooks[index].DynamicInvoke(typedOrig, self);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static Action<T> Typed<T>(Action<object> run) => self => run(self);
    }
}
