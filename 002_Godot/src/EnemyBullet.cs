/*
 * Enemy projectile moving straight, freed when far from the player or on touching a Player-group
 * area.
 */
using Godot;

public partial class EnemyBullet : Area2D, IEnemyBullet
{
	private Vector2 velocity = new Vector2(500, 500);
	
	public override void _Ready()
	{
	}

	public void Start(Vector2 _pos, Vector2 _dir)
	{
		this.Position = _pos;
		// _dir is not normalized here; a unit vector gives 500 pixels per second.
		velocity = _dir * 500;
	}
	
	public override void _Process(double delta)
	{
		this.Position += velocity * (float) delta;

		if (GlobalPosition.DistanceTo(Autoload.Stage.PlayerPos) > 1000)
		{
			QueueFree();
		}
	}

	public override void _PhysicsProcess(double delta)
	{
	}

	public void _OnAreaEntered(Area2D area)
	{
		if (area.IsInGroup("Player"))
		{
			QueueFree();
		}
	}
}
