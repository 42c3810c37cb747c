// Stand-in for Chickensoft.GodotNodeInterfaces: an interface per Godot node class, with only the
// members called through it, matching the Godot classes' own so nodes can implement or be adapted.
using Godot;

namespace Chickensoft.GodotNodeInterfaces
{
    public interface INode
    {
        int GetChildCount(bool includeInternal = false);
        Node GetChild(int idx, bool includeInternal = false);
        /// <summary>
        /// Godot's Node.AddChild also takes an internal mode, which this interface leaves out, so a
        /// call made through it can't set one.
        /// </summary>
        void AddChild(Node node, bool forceReadableName = false);
        void SetDeferred(StringName property, Variant value);
    }

    public interface ICanvasItem : INode
    {
        void Show();
        void Hide();
    }

    public interface INode2D : ICanvasItem
    {
        Vector2 Position { get; set; }
        Vector2 GlobalPosition { get; set; }
    }

    public interface ICanvasLayer : INode { }
    public interface IHBoxContainer : ICanvasItem { }
    public interface ILabel : ICanvasItem { string Text { get; set; } }
    public interface IMarker2D : INode2D { }
    public interface ICpuParticles2D : INode2D { }
    public interface ICollisionShape2D : INode2D { }
    public interface IRigidBody2D : INode2D { }
    public interface ICharacterBody2D : INode2D { }
    public interface ISprite2D : INode2D { bool FlipH { get; set; } }
    public interface IAudioStreamPlayer : INode { void Play(float fromPosition = 0); }
    public interface IAudioStreamPlayer2D : INode2D { void Play(float fromPosition = 0); }

    public interface ICamera2D : INode2D
    {
        int LimitLeft { get; set; }
        int LimitRight { get; set; }
    }

    public interface IArea2D : INode2D
    {
        event Area2D.BodyEnteredEventHandler BodyEntered;
        event Area2D.BodyExitedEventHandler BodyExited;
    }

    public interface IAnimationPlayer : INode
    {
        event AnimationPlayer.AnimationFinishedEventHandler AnimationFinished;
        void Play(StringName? name = null, double customBlend = -1, float customSpeed = 1, bool fromEnd = false);
        void Stop(bool keepState = false);
    }

    public interface ITileMapLayer : INode2D
    {
        TileSet TileSet { get; set; }
        Rect2I GetUsedRect();
        Godot.Collections.Array<Vector2I> GetUsedCells();
        TileData GetCellTileData(Vector2I coords);
        Vector2 MapToLocal(Vector2I mapPosition);
    }
}
