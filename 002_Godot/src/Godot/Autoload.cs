/*
 * Static shortcut to the Stage node under the scene tree root, looked up by name on each access.
 */
using System.Diagnostics.CodeAnalysis;
using Godot;

namespace Godot {
    public static partial class Autoload {
        static Node root;
        static Autoload() {
            root = (Godot.Engine.GetMainLoop() as Godot.SceneTree)?.Root;
        }
        public static Stage Stage => root.GetNode<Stage>("Stage");
    }
}
