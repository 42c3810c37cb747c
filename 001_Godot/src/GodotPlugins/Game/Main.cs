/*
 * Native entry point through which the engine starts the game's managed side. It binds the core
 * assembly's native imports to the engine library handle, loads the native function table, writes
 * the managed callbacks back, and registers the game assembly's scripts.
 */
#pragma warning disable CS1591

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;

namespace GodotPlugins.Game
{
    internal static class Main
    {
        [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
        private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks, IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
        {
            try
            {
                DllImportResolver dllImportResolver = new GodotDllImportResolver(godotDllHandle).OnResolveDllImport;

                var coreAssembly = typeof(global::Godot.GodotObject).Assembly;
                // The resolver goes in before NativeFuncs.Initialize, so that native calls made
                // from here on bind against the handle the engine passed in.
                NativeLibrary.SetDllImportResolver(coreAssembly, dllImportResolver);

                NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);

                ManagedCallbacks.Create(outManagedCallbacks);

                ScriptManagerBridge.LookupScriptsInAssembly(typeof(global::Main).Assembly);

                return godot_bool.True;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                // Any failure in these steps is logged to standard error and reported to the
                // engine as False, not thrown across the native boundary.
                return godot_bool.False;
            }
        }

    }
}
