// The stand-in's main loop: reads the player's input as lines, as the engine reads the keyboard and
// mouse, steps frames and prints the scene tree. Not part of Godot's API; see README.md.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Godot
{
    public static class Host
    {
        /// <summary>press A | release A | step [N] | mouse X Y | contact P Q [NX NY] | part P Q | tree;
        /// paths are absolute or relative to /root; lines from # on are comments.</summary>
        public static void Run(TextReader input)
        {
            var tree = (SceneTree)Engine.GetMainLoop();
            for (string? line; (line = input.ReadLine()) != null;)
            {
                var w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0)
                    continue;
                float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
                switch (w[0])
                {
                    case "press" or "release":
                        Input.ParseInputEvent(new InputEventAction { Action = w[1], Pressed = w[0] == "press" });
                        break;
                    case "step":
                        for (var i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--)
                            tree.Step();
                        break;
                    case "mouse":
                        Input.WarpMouse(new Vector2(F(1), F(2)));
                        break;
                    case "contact":
                        tree.BeginContact(tree.Root.GetNode(w[1]), tree.Root.GetNode(w[2]), w.Length > 4 ? new Vector2(F(3), F(4)) : null);
                        break;
                    case "part":
                        tree.EndContact(tree.Root.GetNode(w[1]), tree.Root.GetNode(w[2]));
                        break;
                    case "tree":
                        Print(tree.Root);
                        break;
                    default:
                        Console.Error.WriteLine($"unknown command: {line}");
                        break;
                }
            }
        }

        /// <summary>Each node's path, class, position and scale, visibility, and text, sound, animation or timer where it has one.</summary>
        public static void Print(Node root)
        {
            foreach (var node in root.Tree())
            {
                var line = $"{node.GetPath()} {node.GetType().Name}";
                if (node is Node2D n2) line += $" pos={n2.Position}" + (n2.Scale != Vector2.One ? $" scale={n2.Scale}" : "");
                if (node is Timer t && !t.IsStopped()) line += $" time_left={t.TimeLeft:0.##}";
                if (node is CanvasItem c && !c.Visible || node is CanvasLayer { Visible: false }) line += " hidden";
                if (node is TextureProgressBar bar) line += $" value={bar.Value:0.##} texture={bar.TextureProgress?.ResourcePath}";
                if (node is Label l) line += $" text=\"{l.Text}\"";
                if (node is AudioStreamPlayer { Playing: true } or AudioStreamPlayer2D { Playing: true }) line += " playing";
                if (node is Sprite2D { FlipH: true }) line += " flip_h";
                if (node is Camera2D cam) line += $" limits={cam.LimitLeft}..{cam.LimitRight}";
                if (node is AnimationPlayer a && a.CurrentAnimation != "") line += $" anim={a.CurrentAnimation}";
                Console.WriteLine(line);
            }
        }
    }
}
