// Stand-in for GodotSharp's node classes and resources, with only what the games and their starts use.
// Nothing is drawn or played; physics is the simple model in README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
        public void Show() => Visible = true;
        public void Hide() => Visible = false;
        public virtual void _Draw() { }
        public void DrawCircle(Vector2 position, float radius, Color color) { }
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public float RotationDegrees { get => Mathf.RadToDeg(Rotation); set => Rotation = Mathf.DegToRad(value); }

        public Transform2D Transform
        {
            get => new(Rotation, Scale, 0, Position);
            set { Position = value.Origin; Rotation = value.Rotation; Scale = value.Scale; }
        }

        Transform2D ParentTransform => GetParent() is Node2D p ? p.GlobalTransform : new Transform2D(0, Vector2.Zero);
        public Transform2D GlobalTransform { get => ParentTransform * Transform; set => Transform = ParentTransform.AffineInverse() * value; }
        public Vector2 GlobalPosition { get => GlobalTransform.Origin; set => Position = ParentTransform.AffineInverse() * value; }
        public Vector2 GetGlobalMousePosition() => Input.MousePosition;
    }

    public class Marker2D : Node2D { }
    public class Sprite2D : Node2D { public bool FlipH { get; set; } public int Frame { get; set; } }
    public class CpuParticles2D : Node2D { public bool Emitting { get; set; } }
    public class Camera2D : Node2D { public int LimitLeft { get; set; } public int LimitRight { get; set; } }

    public class CollisionShape2D : Node2D
    {
        public static class PropertyName { public static readonly StringName Disabled = "Disabled"; }
        public Shape2D? Shape { get; set; }
        public bool Disabled { get; set; }
    }

    public class Shape2D : Resource { }
    public class RectangleShape2D : Shape2D { public Vector2 Size { get; set; } }
    public class CircleShape2D : Shape2D { public float Radius { get; set; } }
    public class Texture2D : Resource { }
    /// <summary>Missing art: a blank texture.</summary>
    public class PlaceholderTexture2D : Texture2D { }

    public class CollisionObject2D : Node2D { }
    public class PhysicsBody2D : CollisionObject2D { }
    public class StaticBody2D : PhysicsBody2D { }
    public class AnimatableBody2D : StaticBody2D { }

    public class Area2D : CollisionObject2D
    {
        public delegate void BodyEnteredEventHandler(Node2D body);
        public delegate void BodyExitedEventHandler(Node2D body);
        public delegate void AreaEnteredEventHandler(Area2D area);
        public delegate void AreaExitedEventHandler(Area2D area);
        public event BodyEnteredEventHandler? BodyEntered;
        public event BodyExitedEventHandler? BodyExited;
        public event AreaEnteredEventHandler? AreaEntered;
        public event AreaExitedEventHandler? AreaExited;
    }

    public class KinematicCollision2D : RefCounted
    {
        readonly GodotObject collider;
        readonly Vector2 normal;
        internal KinematicCollision2D(GodotObject collider, Vector2 normal) { this.collider = collider; this.normal = normal; }
        public GodotObject GetCollider() => collider;
        public Vector2 GetNormal() => normal;
    }

    public class CharacterBody2D : PhysicsBody2D
    {
        internal readonly Dictionary<Node, Vector2> Surfaces = new();
        readonly List<KinematicCollision2D> collisions = new();
        bool onFloor;

        public Vector2 Velocity { get; set; }

        /// <summary>Moves by Velocity × delta; each contact surface moved into is a slide collision that
        /// takes the velocity into it away, and one whose normal points up is floor.</summary>
        public bool MoveAndSlide()
        {
            collisions.Clear();
            onFloor = false;
            var velocity = Velocity;
            foreach (var (other, normal) in Surfaces.Where(s => IsInstanceValid(s.Key)))
            {
                var into = velocity.Dot(normal);
                if (into >= 0)
                    continue;
                velocity -= normal * into;
                collisions.Add(new KinematicCollision2D(other, normal));
                onFloor |= -normal.Y >= 0.7f;
            }
            Velocity = velocity;
            Position += velocity * (float)GetPhysicsProcessDeltaTime();
            return collisions.Count > 0;
        }

        public bool IsOnFloor() => onFloor;
        public int GetSlideCollisionCount() => collisions.Count;
        public KinematicCollision2D GetSlideCollision(int slideIdx) => collisions[slideIdx];
    }

    public class RigidBody2D : PhysicsBody2D, IStepped
    {
        public delegate void BodyEnteredEventHandler(Node body);
        public delegate void BodyExitedEventHandler(Node body);
        public delegate void BodyShapeEnteredEventHandler(Rid bodyRid, Node body, long bodyShapeIndex, long localShapeIndex);
        public delegate void BodyShapeExitedEventHandler(Rid bodyRid, Node body, long bodyShapeIndex, long localShapeIndex);
        public event BodyEnteredEventHandler? BodyEntered;
        public event BodyExitedEventHandler? BodyExited;
        public event BodyShapeEnteredEventHandler? BodyShapeEntered;
        public event BodyShapeExitedEventHandler? BodyShapeExited;
        Vector2 force;

        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public float LinearDamp { get; set; }
        public void ApplyForce(Vector2 force, Vector2? position = null) => this.force += force;

        /// <summary>Integrates the force (unit mass) and velocity over one physics step, with linear damping.</summary>
        void IStepped.Advance(bool physics, double delta)
        {
            if (!physics)
                return;
            var dt = (float)delta;
            LinearVelocity = (LinearVelocity + force * dt) * Math.Max(0, 1 - LinearDamp * dt);
            force = Vector2.Zero;
            Position += LinearVelocity * dt;
            Rotation += AngularVelocity * dt;
        }
    }

    public class Control : CanvasItem { }
    public class Container : Control { }
    public class BoxContainer : Container { }
    public class HBoxContainer : BoxContainer { }
    public class VBoxContainer : BoxContainer { }
    public class MarginContainer : Container { }
    public class TextureRect : Control { }
    public class Label : Control { public string Text { get; set; } = ""; }

    public class Shortcut : Resource
    {
        public Godot.Collections.Array<InputEvent> Events { get; set; } = new();
    }

    public class BaseButton : Control
    {
        public event Action? Pressed;
        public Shortcut? Shortcut { get; set; }

        /// <summary>A pressed shortcut action presses the visible button.</summary>
        internal void ShortcutInput(InputEvent e)
        {
            if (e.IsPressed() && Visible && Shortcut?.Events.Any(s => s is InputEventAction a && e.IsActionPressed(a.Action)) == true)
                Raise(nameof(Pressed));
        }
    }

    public class Button : BaseButton { }
    public class Range : Control { public double Value { get; set; } public double MaxValue { get; set; } = 100; }
    public class TextureProgressBar : Range { public Texture2D? TextureProgress { get; set; } }

    public class CanvasLayer : Node
    {
        public bool Visible { get; set; } = true;
        public void Show() => Visible = true;
        public void Hide() => Visible = false;
    }

    public class Viewport : Node
    {
        public Rect2 GetVisibleRect() => new(Vector2.Zero, new Vector2(((Window)this).Size.X, ((Window)this).Size.Y));
    }

    public class Window : Viewport { public Vector2I Size { get; set; } = new(1152, 648); }

    public class Timer : Node, IStepped
    {
        public static class SignalName { public static readonly StringName Timeout = "Timeout"; }
        public event Action? Timeout;
        public double WaitTime { get; set; } = 1;
        public bool OneShot { get; set; }
        public bool Autostart { get; set; }
        public double TimeLeft { get; private set; }
        bool running;

        public override void _Ready()
        {
            if (Autostart)
                Start();
        }

        public void Start(double timeSec = -1)
        {
            if (timeSec > 0)
                WaitTime = timeSec;
            TimeLeft = WaitTime;
            running = true;
        }

        public void Stop() => running = false;
        public bool IsStopped() => !running;

        void IStepped.Advance(bool physics, double delta)
        {
            if (physics || !running || (TimeLeft -= delta) > 1e-9)
                return;
            running = !OneShot;
            TimeLeft = WaitTime;
            Raise(nameof(Timeout));
        }
    }

    public class AudioStreamPlayer : Node
    {
        public bool Playing { get; private set; }
        public void Play(float fromPosition = 0) => Playing = true;
        public void Stop() => Playing = false;
    }

    public class AudioStreamPlayer2D : Node2D
    {
        public bool Playing { get; private set; }
        public void Play(float fromPosition = 0) => Playing = true;
        public void Stop() => Playing = false;
    }

    public class Animation : Resource
    {
        public float Length { get; set; } = 1;
    }

    public class AnimationLibrary : Resource
    {
        internal readonly Dictionary<string, Animation> Animations = new();
        public Error AddAnimation(StringName name, Animation animation) { Animations[name] = animation; return Error.Ok; }
    }

    public class AnimationPlayer : Node, IStepped
    {
        public static class SignalName { public static readonly StringName AnimationFinished = "AnimationFinished"; }
        public delegate void AnimationFinishedEventHandler(StringName animName);
        public event AnimationFinishedEventHandler? AnimationFinished;
        readonly Dictionary<string, Animation> animations = new();
        double position;

        public StringName CurrentAnimation { get; private set; } = "";
        public Error AddAnimationLibrary(StringName name, AnimationLibrary library)
        {
            foreach (var (key, animation) in library.Animations)
                animations[key] = animation;
            return Error.Ok;
        }

        public void Play(StringName? name = null, double customBlend = -1, float customSpeed = 1, bool fromEnd = false)
        {
            if (name is not null && name != CurrentAnimation)
                (CurrentAnimation, position) = (name, 0);
        }

        public void Stop(bool keepState = false) => CurrentAnimation = "";

        /// <summary>An animation the player holds ends after its Length; one it lacks plays for ever.</summary>
        void IStepped.Advance(bool physics, double delta)
        {
            if (physics || !animations.TryGetValue(CurrentAnimation, out var animation) || (position += delta) < animation.Length - 1e-9)
                return;
            var finished = CurrentAnimation;
            CurrentAnimation = "";
            Raise(nameof(AnimationFinished), finished);
        }
    }

    public class Curve2D : Resource
    {
        readonly List<Vector2> points = new();
        public void AddPoint(Vector2 position, Vector2 @in = default, Vector2 @out = default, int index = -1) => points.Add(position);
        public float GetBakedLength() => points.Zip(points.Skip(1), (a, b) => a.DistanceTo(b)).Sum();

        public Vector2 SampleBaked(float offset = 0, bool cubic = false)
        {
            for (var i = 1; i < points.Count; i++)
            {
                var length = points[i - 1].DistanceTo(points[i]);
                if (offset <= length || i == points.Count - 1)
                    return points[i - 1] + (points[i] - points[i - 1]) * (length == 0 ? 0 : Math.Min(offset, length) / length);
                offset -= length;
            }
            return points.FirstOrDefault();
        }
    }

    public class Path2D : Node2D { public Curve2D Curve { get; set; } = new(); }

    public class PathFollow2D : Node2D
    {
        float progress;
        public bool Loop { get; set; } = true;
        float Length => (GetParent() as Path2D)?.Curve.GetBakedLength() ?? 0;

        /// <summary>Distance along the parent Path2D: wraps when looping, else stops at the ends; moves the node.</summary>
        public float Progress
        {
            get => progress;
            set
            {
                var length = Length;
                progress = length == 0 ? 0 : Loop ? (value % length + length) % length : Math.Clamp(value, 0, length);
                Position = (GetParent() as Path2D)?.Curve.SampleBaked(progress) ?? Vector2.Zero;
            }
        }

        public float ProgressRatio => Length == 0 ? 0 : progress / Length;
    }

    public class VisibleOnScreenNotifier2D : Node2D, IStepped
    {
        public event Action? ScreenExited;
        bool onScreen = true;

        /// <summary>Emits ScreenExited when the node's rectangle (20 × 20 around it, transformed) has left the window.</summary>
        void IStepped.Advance(bool physics, double delta)
        {
            var size = GetViewport().GetVisibleRect().Size;
            var t = GlobalTransform;
            var c = new[] { t * new Vector2(-10, -10), t * new Vector2(10, 10), t * new Vector2(-10, 10), t * new Vector2(10, -10) };
            var now = c.Max(p => p.X) >= 0 && c.Min(p => p.X) <= size.X && c.Max(p => p.Y) >= 0 && c.Min(p => p.Y) <= size.Y;
            if (onScreen && !now)
                Raise(nameof(ScreenExited));
            onScreen = now;
        }
    }

    public class TileData : GodotObject
    {
        readonly Dictionary<string, Variant> data = new();
        public void SetCustomData(string layerName, Variant value) => data[layerName] = value;
        public Variant GetCustomData(string layerName) => data.GetValueOrDefault(layerName);
    }

    public class TileSetSource : Resource { }

    public class TileSetAtlasSource : TileSetSource
    {
        internal readonly Dictionary<Vector2I, TileData> Tiles = new();
        public void CreateTile(Vector2I atlasCoords, Vector2I? size = null) => Tiles[atlasCoords] = new TileData();
        public TileData GetTileData(Vector2I atlasCoords, int alternativeTile) => Tiles[atlasCoords];
    }

    public class TileSet : Resource
    {
        internal readonly List<TileSetSource> Sources = new();
        public Vector2I TileSize { get; set; } = new(16, 16);
        public int AddSource(TileSetSource source, int atlasSourceIdOverride = -1) { Sources.Add(source); return Sources.Count - 1; }
    }

    public class TileMapLayer : Node2D
    {
        readonly Dictionary<Vector2I, (int Source, Vector2I Atlas)> cells = new();
        public TileSet TileSet { get; set; } = new();

        public void SetCell(Vector2I coords, int sourceId = -1, Vector2I? atlasCoords = null, int alternativeTile = 0) =>
            cells[coords] = (sourceId, atlasCoords ?? new Vector2I(-1, -1));

        public Godot.Collections.Array<Vector2I> GetUsedCells() => new(cells.Keys);

        public TileData GetCellTileData(Vector2I coords) =>
            ((TileSetAtlasSource)TileSet.Sources[cells[coords].Source]).GetTileData(cells[coords].Atlas, 0);

        public Vector2 MapToLocal(Vector2I mapPosition) =>
            new((mapPosition.X + 0.5f) * TileSet.TileSize.X, (mapPosition.Y + 0.5f) * TileSet.TileSize.Y);

        public Rect2I GetUsedRect()
        {
            if (cells.Count == 0)
                return default;
            int minX = cells.Keys.Min(c => c.X), minY = cells.Keys.Min(c => c.Y);
            return new(new(minX, minY), new(cells.Keys.Max(c => c.X) - minX + 1, cells.Keys.Max(c => c.Y) - minY + 1));
        }
    }
}
