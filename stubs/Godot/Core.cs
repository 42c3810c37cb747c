// Stand-in for GodotSharp's core types: math structs, StringName, NodePath, Variant, GD, Mathf,
// Input, Engine, attributes and the Godot.Bridge / Godot.NativeInterop calls the game's plugin
// entry makes. No engine is behind it; see README.md.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Godot
{
    public record struct Vector2(float X, float Y)
    {
        public static readonly Vector2 Zero = new(0, 0), One = new(1, 1), Right = new(1, 0), Up = new(0, -1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator -(Vector2 a) => new(-a.X, -a.Y);
        public static Vector2 operator *(Vector2 a, float s) => new(a.X * s, a.Y * s);
        public static Vector2 operator *(float s, Vector2 a) => a * s;
        public static Vector2 operator /(Vector2 a, float s) => new(a.X / s, a.Y / s);
        public float Dot(Vector2 b) => X * b.X + Y * b.Y;
        public float Length() => MathF.Sqrt(X * X + Y * Y);
        public Vector2 Normalized() => Length() == 0 ? Zero : this / Length();
        public float Angle() => MathF.Atan2(Y, X);
        public Vector2 DirectionTo(Vector2 to) => (to - this).Normalized();
        public float DistanceTo(Vector2 to) => (to - this).Length();
        public Vector2 Rotated(float angle) =>
            new(X * MathF.Cos(angle) - Y * MathF.Sin(angle), X * MathF.Sin(angle) + Y * MathF.Cos(angle));
        public Vector2 Orthogonal() => new(Y, -X);
        public override string ToString() => $"({X:0.##}, {Y:0.##})";
    }

    public record struct Vector2I(int X, int Y)
    {
        public override string ToString() => $"({X}, {Y})";
    }

    public record struct Rect2(Vector2 Position, Vector2 Size);

    public record struct Rect2I(Vector2I Position, Vector2I Size)
    {
        public Vector2I End => new(Position.X + Size.X, Position.Y + Size.Y);
    }

    public record struct Color(float R, float G, float B, float A = 1);

    public static class Colors
    {
        public static readonly Color Gray = new(0.75f, 0.75f, 0.75f);
    }

    public struct Transform2D
    {
        public Vector2 X, Y, Origin;
        public Transform2D(float rotation, Vector2 origin) : this(rotation, Vector2.One, 0, origin) { }
        /// <summary>
        /// The skew argument is ignored here, unlike Godot, which shears the Y axis by it.
        /// </summary>
        public Transform2D(float rotation, Vector2 scale, float skew, Vector2 origin)
        {
            X = new Vector2(MathF.Cos(rotation), MathF.Sin(rotation)) * scale.X;
            Y = new Vector2(-MathF.Sin(rotation), MathF.Cos(rotation)) * scale.Y;
            Origin = origin;
        }
        public readonly float Rotation => MathF.Atan2(X.Y, X.X);
        public readonly Vector2 Scale => new(X.Length(), Y.Length());
        public static Vector2 operator *(Transform2D t, Vector2 v) => t.X * v.X + t.Y * v.Y + t.Origin;
        public static Transform2D operator *(Transform2D a, Transform2D b) =>
            new() { X = a.X * b.X.X + a.Y * b.X.Y, Y = a.X * b.Y.X + a.Y * b.Y.Y, Origin = a * b.Origin };
        public readonly Transform2D AffineInverse()
        {
            var det = X.X * Y.Y - X.Y * Y.X;
            var inv = new Transform2D { X = new Vector2(Y.Y, -X.Y) / det, Y = new Vector2(-Y.X, X.X) / det };
            inv.Origin = -(inv.X * Origin.X + inv.Y * Origin.Y);
            return inv;
        }
    }

    public struct Rid { }

    public enum Error { Ok, Failed }

    public enum PropertyHint { None }

    public sealed class StringName
    {
        readonly string value;
        public StringName(string value) => this.value = value;
        public static implicit operator StringName(string value) => new(value);
        public static implicit operator string(StringName name) => name.value;
        public static bool operator ==(StringName? a, StringName? b) => a?.value == b?.value;
        public static bool operator !=(StringName? a, StringName? b) => !(a == b);
        public static bool operator ==(StringName? a, string? b) => a?.value == b;
        public static bool operator !=(StringName? a, string? b) => !(a == b);
        public override bool Equals(object? obj) => obj is StringName s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value;
    }

    public sealed class NodePath
    {
        readonly string value;
        public NodePath(string value) => this.value = value;
        public static implicit operator NodePath(string value) => new(value);
        public override string ToString() => value;
    }

    /// <summary>Holds any value the games pass through signals, deferred calls and tile data.</summary>
    public readonly struct Variant
    {
        public readonly object? Obj;
        Variant(object? obj) => Obj = obj;
        public static implicit operator Variant(bool v) => new(v);
        public static implicit operator Variant(int v) => new(v);
        public static implicit operator Variant(float v) => new(v);
        public static implicit operator Variant(string v) => new(v);
        public static implicit operator Variant(Vector2 v) => new(v);
        public static implicit operator Variant(GodotObject? v) => new(v);
        public static explicit operator string(Variant v) => v.AsString();
        public string AsString() => Obj?.ToString() ?? "";
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
    }

    [AttributeUsage(AttributeTargets.Delegate)]
    public sealed class SignalAttribute : Attribute { }

    public static class Mathf
    {
        public const float Pi = MathF.PI;
        public static int Sign(float s) => Math.Sign(s);
        public static float DegToRad(float deg) => deg * Pi / 180;
        public static double DegToRad(double deg) => deg * Math.PI / 180;
        public static float RadToDeg(float rad) => rad * 180 / Pi;
    }

    public static class StringExtensions
    {
        public static string PadZeros(this string instance, int digits) => instance.PadLeft(digits, '0');
    }

    public static class GD
    {
        static readonly Random random = new();
        internal static readonly Dictionary<string, Resource> Cache = new();
        public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
        public static uint Randi() => (uint)random.NextInt64(0, uint.MaxValue + 1L);
        public static double RandRange(double from, double to) => from + random.NextDouble() * (to - from);
        public static int RandRange(int from, int to) => random.Next(from, to + 1);

        /// <summary>Returns what the host registered for the path (Resource.TakeOverPath);
        /// missing art is a blank placeholder texture, kept for the path as Godot keeps what it loads.</summary>
        public static T Load<T>(string path) where T : class
        {
            if (!Cache.ContainsKey(path) && typeof(T).IsAssignableFrom(typeof(PlaceholderTexture2D)))
                new PlaceholderTexture2D().TakeOverPath(path);
            // An unregistered path throws here, whereas Godot's GD.Load logs an error and returns
            // null.
            return Cache.TryGetValue(path, out var r) ? (T)(object)r : throw new InvalidOperationException($"Cannot load resource at path: '{path}'.");
        }
    }

    public static class Engine
    {
        static SceneTree? mainLoop;
        /// <summary>
        /// The SceneTree is made on the first call, whereas in Godot the engine creates the main
        /// loop before any script runs.
        /// </summary>
        public static MainLoop GetMainLoop() => mainLoop ??= new SceneTree();
    }

    public class InputEvent : Resource
    {
        public virtual bool IsPressed() => false;
        /// <summary>
        /// Only an InputEventAction with the same action name counts, and allowEcho and exactMatch
        /// are ignored; Godot also matches the key, mouse and other events bound to the action in
        /// the input map.
        /// </summary>
        public bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) =>
            this is InputEventAction a && a.Action == action && a.Pressed;
    }

    public class InputEventAction : InputEvent
    {
        public StringName Action { get; set; } = "";
        public bool Pressed { get; set; }
        public override bool IsPressed() => Pressed;
    }

    public static class Input
    {
        static readonly HashSet<string> pressed = new(), justPressed = new();
        internal static Vector2 MousePosition;
        /// <summary>
        /// The strength is ignored, unlike Godot, which stores it for GetActionStrength.
        /// </summary>
        public static void ActionPress(StringName action, float strength = 1)
        {
            if (pressed.Add(action))
                justPressed.Add(action);
        }
        public static void ActionRelease(StringName action) => pressed.Remove(action);
        public static bool IsActionPressed(StringName action, bool exactMatch = false) => pressed.Contains(action);
        /// <summary>
        /// A press stays just-pressed until EndFrame clears it, whereas Godot reports it only in
        /// the frame of the press.
        /// </summary>
        public static bool IsActionJustPressed(StringName action, bool exactMatch = false) => justPressed.Contains(action);
        internal static void EndFrame() => justPressed.Clear();
        /// <summary>
        /// Only stores the position; Godot moves the mouse cursor.
        /// </summary>
        public static void WarpMouse(Vector2 position) => MousePosition = position;

        /// <summary>Updates the action's state, then delivers the event to the nodes' _Input.</summary>
        public static void ParseInputEvent(InputEvent inputEvent)
        {
            if (inputEvent is InputEventAction a)
            {
                if (a.Pressed) ActionPress(a.Action); else ActionRelease(a.Action);
            }
            ((SceneTree)Engine.GetMainLoop()).DeliverInput(inputEvent);
        }
    }
}

namespace Godot.Collections
{
    public class Array<T> : List<T>
    {
        public Array() { }
        public Array(IEnumerable<T> items) : base(items) { }
    }
}

namespace Godot.NativeInterop
{
    public enum godot_bool : byte { False, True }

    public static class NativeFuncs
    {
        /// <summary>No native engine: there are no callbacks to bind.</summary>
        public static void Initialize(IntPtr unmanagedCallbacks, int unmanagedCallbacksSize) { }
    }
}

namespace Godot.Bridge
{
    public static class ManagedCallbacks
    {
        /// <summary>
        /// Writes nothing, unlike GodotSharp, which fills the struct of managed callbacks that the
        /// engine calls.
        /// </summary>
        public static void Create(IntPtr outManagedCallbacks) { }
    }

    public static class ScriptManagerBridge
    {
        /// <summary>The script classes found by LookupScriptsInAssembly.</summary>
        public static readonly List<Type> ScriptTypes = new();
        public static void LookupScriptsInAssembly(Assembly assembly) =>
            ScriptTypes.AddRange(Array.FindAll(assembly.GetTypes(), t => !t.IsAbstract && typeof(GodotObject).IsAssignableFrom(t)));
    }

    public sealed class GodotDllImportResolver
    {
        public GodotDllImportResolver(IntPtr godotDllHandle) { }
        /// <summary>No native engine library: lets the runtime resolve imports as usual.</summary>
        public IntPtr OnResolveDllImport(string libraryName, Assembly assembly, DllImportSearchPath? searchPath) => IntPtr.Zero;
    }
}
