/*
 * Caches the running scene tree's root node once, on first use of this class; it stays null when
 * the main loop isn't a SceneTree.
 */
using Godot;
namespace Godot{
    [AutoloadAttribute("/woodpecker/src/git.example/obravo/junglejump/.godot/mono/temp/obj/ExportRelease/linux-x86/GodotSharp.SourceGenerators/GodotSharp.SourceGenerators.AutoloadExtensions.AutoloadSourceGenerator/AutoloadExtensions.g.cs")]
    public static class Autoload
    {
        static Node? root;
        static Autoload()
        {
            root = (Engine.GetMainLoop() as SceneTree)?.Root;
        }
    }
}
