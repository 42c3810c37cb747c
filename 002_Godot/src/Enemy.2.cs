using Godot;
using System;

public partial class Enemy : Area2D
{
	[Signal]
	public delegate void HitEventHandler();
	
	float speed = 200;
	private Vector2 velocity = new Vector2(400, 0);
	private Vector2 target = new Vector2(0, 0);
	private float health = 100;

	public Node Target { get; set; }
	
	public override void _Ready()
	{
		Sprite2D enemy = this.GetNode<Sprite2D>("EnemyShip2");
		if (GD.Randf() > 0.5)
		{
			enemy.Modulate = Colors.Red;
		} else
		{
			enemy.Modulate = Colors.Blue;
		}
	}

	public override void _Process(double delta)
	{
		// Target must be a Node2D; otherwise the cast yields null and this line throws.
		Vector2 dir = (Target as Node2D).GlobalPosition - this.GlobalPosition;
		velocity = dir.Normalized() * speed;
		this.RotationDegrees = dir.Angle() * (-180/Mathf.Pi);
		// Stops moving within 20 px of the target but keeps turning toward it.
		if (this.GlobalPosition.DistanceTo((Target as Node2D).GlobalPosition) > 20)
		{
			this.Position += (velocity * (float)delta);
		}
	}
	
	public override void _PhysicsProcess(double delta)
	{
	}

	public void _OnBodyEntered(Node body)
	{
	}

	public void _OnAreaEntered(Node area)
	{
		if (area.IsInGroup("Bullet"))
		{
			// At 40 damage per bullet, health goes 100, 60, 20, 0, so the third hit kills.
			TakeDamage(40);
		}
	}

	public void TakeDamage(double amount)
	{
		// Health is clamped at zero; the 0.1 margin absorbs float rounding.
		health = (float) Math.Max(0, health - amount);
		
		if (health <= 0.1)
		{
			// Hit is emitted before QueueFree, so listeners still get a live node.
			this.EmitSignal(SignalName.Hit);
			this.QueueFree();
		}
	}
}
