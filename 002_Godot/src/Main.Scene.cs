// Stands in for the [SceneTree] generator's typed accessors, as it derives them from main.tscn.
using Godot;

public partial class Main
{
    /// <summary>
    /// Each read of _ builds a new accessor that looks Main's children up by name when a property
    /// is read, so RockPath.RockSpawn is the RockSpawn node found under RockPath.
    /// </summary>
    private MainNodes _ => new(this);

    private class MainNodes(Node n)
    {
        /// <summary>
        /// Comes back as the game's own Hud class, not only a Godot node type.
        /// </summary>
        public Hud HUD => n.GetNode<Hud>("HUD");
        public Player Player => n.GetNode<Player>("Player");
        public Timer EnemyTimer => n.GetNode<Timer>("EnemyTimer");
        public AudioStreamPlayer Music => n.GetNode<AudioStreamPlayer>("Music");
        public AudioStreamPlayer LevelupSound => n.GetNode<AudioStreamPlayer>("LevelupSound");
        public RockPathNodes RockPath => new(n.GetNode("RockPath"));
    }

    private class RockPathNodes(Node n)
    {
        public PathFollow2D RockSpawn => n.GetNode<PathFollow2D>("RockSpawn");
    }
}
