/*
 * Player projectile: moves along its spawn transform each frame and frees itself on leaving the
 * screen or hitting something.
 */
using Godot;

public partial class Bullet : Area2D, IBullet
{
	private Vector2 velocity = new Vector2(100, 100);
	
	public override void _Ready()
	{
	}

	public void Start(Transform2D _transform)
	{
		this.Transform = _transform;
		// An unscaled X basis gives 1000 pixels per second along the facing direction.
		velocity = this.Transform.X * 1000;
	}

	public override void _Process(double delta)
	{
		this.Position += velocity * (float) delta;
	}

	public override void _PhysicsProcess(double delta)
	{
	}

	public void _OnExitedScreen()
	{
		this.QueueFree();
	}

	public void _OnHitEnemy()
	{
		this.QueueFree();
	}

	public void _OnHitRock(Node2D body)
	{
		(body as IRock)?.Explode();
		this.QueueFree();
	}
}
