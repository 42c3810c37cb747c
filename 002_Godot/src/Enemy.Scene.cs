// Stands in for the [SceneTree] generator's typed accessors, as it derives them from enemy.tscn.
using Godot;

public partial class Enemy
{
	/// <summary>
	/// Each read of _ builds a new accessor, and each property does its own GetNode by child name,
	/// so a missing or renamed child shows up only when that property is read.
	/// </summary>
	private EnemyNodes _ => new(this);

	private class EnemyNodes(Node n)
	{
		public Sprite2D Sprite2D => n.GetNode<Sprite2D>("Sprite2D");
		public Timer GunCooldown => n.GetNode<Timer>("GunCooldown");
		public Node EnemyPaths => n.GetNode("EnemyPaths");
		public AudioStreamPlayer LaserSound => n.GetNode<AudioStreamPlayer>("LaserSound");
		public AudioStreamPlayer ExplosionSound => n.GetNode<AudioStreamPlayer>("ExplosionSound");
		public AnimationPlayer AnimationPlayer => n.GetNode<AnimationPlayer>("AnimationPlayer");
		public CollisionShape2D CollisionShape2D => n.GetNode<CollisionShape2D>("CollisionShape2D");
		public Sprite2D Explosion => n.GetNode<Sprite2D>("Explosion");
	}
}
