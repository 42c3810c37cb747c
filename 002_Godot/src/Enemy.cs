/*
 * An enemy that rides a randomly chosen path child, spinning as it goes, and fires three-shot
 * bursts at Target each time the gun cooldown times out. OnReady hooks the signals and attaches
 * the follower; OnExitTree unhooks them. Bullet hits lower health, and reaching zero or touching
 * any body outside the "rocks" group calls Explode. Explode stops the gun timer, which ShootPulse
 * checks before each shot, so it also ends a burst in progress.
 */
using Godot;
using System;

[SceneTree("../scenes/enemy.tscn")]
public partial class Enemy : Area2D, IEnemy
{
	[Export] public PackedScene bulletScene;
	[Export] public int speed = 150;
	[Export] public int rotationSpeed = 120;
	[Export] public double health = 3;
	[Export] public double bulletSpread = 0.2f;
	private PathFollow2D follow = new PathFollow2D();
	public IPlayer Target { get; set; }

	[GodotOverride]
	public virtual void OnReady()
	{
		this._.GunCooldown.Timeout += OnGunCooldownTimeout;
		BodyEntered += OnBodyEntered;
		AreaEntered += OnAreaEntered;
		this._.Sprite2D.Frame = (int)(GD.Randi() % 3);
		var pathfollowChildren = this._.EnemyPaths.GetChildren();
		// With four paths, Randi() % 4 picks an index from 0 to 3.
		int randomPathIndex = (int)(GD.Randi() % this._.EnemyPaths.GetChildCount());
		pathfollowChildren[randomPathIndex].AddChild(follow);
		follow.Loop = false;
	}

	[GodotOverride]
	public virtual void OnExitTree()
	{
		this._.GunCooldown.Timeout -= OnGunCooldownTimeout;
		BodyEntered -= OnBodyEntered;
		AreaEntered -= OnAreaEntered;
	}

	[GodotOverride]
	public virtual void OnProcess(double delta)
	{
	}

	[GodotOverride]
	public virtual void OnPhysicsProcess(double delta)
	{
		Rotation += (float)Mathf.DegToRad(rotationSpeed * delta);
		// At speed 150 and a delta of 1/60 s, the follower advances 2.5 pixels per frame.
		follow.Progress += speed * (float)delta;
		Position = follow.GlobalPosition;
		// Loop is off, so the ratio reaches 1 at the path's end and the enemy is freed.
		if (follow.ProgressRatio >= 1.0)
		{
			QueueFree();
		}
	}

	public void OnGunCooldownTimeout()
	{
		// Three shots, 0.15 s apart.
		ShootPulse(3, 0.15);
	}

	public void OnBodyEntered(Node body)
	{
		if (body.IsInGroup("rocks"))
		{
			return;
		}
		Explode();
		if (body.IsInGroup("player"))
		{
			(body as IPlayer).Shield -= 50;
		}
	}

	public void OnAreaEntered(Area2D area)
	{
		if (area.IsInGroup("Bullet"))
		{
			TakeDamage(1);
		}
	}

	public async void ShootPulse(int n, double delay)
	{
		for (int i = 0; i < n; i++)
		{
			// Explode stops the gun, and a freed enemy fires no more.
			if (!IsInstanceValid(this) || this._.GunCooldown.IsStopped()) return;
			Shoot();
			await ToSignal(GetTree().CreateTimer(delay), Timer.SignalName.Timeout);
		}
	}

	public void Shoot()
	{
		this._.LaserSound.Play();
		var bullet_direction = GlobalPosition.DirectionTo(Target.GlobalPosition);
		// With a spread of 0.2, the aim turns by up to ±0.2 radians.
		bullet_direction = bullet_direction.Rotated((float)GD.RandRange(-bulletSpread, bulletSpread));
		var bullet = bulletScene.Instantiate();
		var root = GetTree().Root;
		// Parented to the root, the bullet outlives the enemy.
		root.AddChild(bullet);
		(bullet as IEnemyBullet).Start(GlobalPosition, bullet_direction);
	}

	public void TakeDamage(double amount)
	{
		health -= amount;
		this._.AnimationPlayer.Play("flash");
		if (health <= 0)
		{
			Explode();
		}
	}

	public async void Explode()
	{
		this._.ExplosionSound.Play();
		// Zero speed freezes path progress while the explosion plays.
		speed = 0;
		this._.GunCooldown.Stop();
		// Deferred because collision callbacks cannot change shapes directly.
		this._.CollisionShape2D.SetDeferred(CollisionShape2D.PropertyName.Disabled, true);
		this._.Sprite2D.Hide();
		this._.Explosion.Show();
		GetNode<AnimationPlayer>("Explosion/AnimationPlayer").Play("explosion");
		await ToSignal(GetNode<AnimationPlayer>("Explosion/AnimationPlayer"), AnimationPlayer.SignalName.AnimationFinished);
		QueueFree();
	}
}
