/*
 * Mouse-steered player ship that shoots, loses lives on rock contact and manages a regenerating
 * shield. Each physics frame reads input, pushes toward the cursor and publishes its position to
 * Stage.PlayerPos, which enemy bullets use for despawning; each render frame regenerates shield
 * and counts down the shot cooldown. Lives and shield changes go out as signals, with shield
 * scaled to a 0–1 fraction.
 */
using Godot;

public partial class Player : RigidBody2D, IPlayer
{
	#region SIGNALS

	[Signal]
	public delegate void LivesChangedEventHandler(int lives);

	[Signal]
	public delegate void DeadEventHandler();
	
	[Signal]
	public delegate void ShieldChangedEventHandler(float shield);
	#endregion

	Vector2 target;
	Vector2 screenSize;
	bool stopFollowing = false;
	public float Shield { get; set; } = 100;
	bool bulletReady = true;
	private float bulletCooldown = 0;
	
	int livesMax = 3;
	int lives;
	
	public override void _Ready()
	{
		Screen screen = GetNode<Screen>("/root/Stage/Screen");
		this.screenSize = screen.screen;
		LinearDamp = 2;
		RotationDegrees = (-90);
		this.lives = livesMax;
	}

	public override void _Process(double delta)
	{
		CheckShield(delta);
		CheckShoot(delta);
	}

	public void Reset()
	{
		// Only lives are restored; Shield is untouched.
		lives = livesMax;
		EmitSignal(SignalName.LivesChanged, lives);
		this.Show();
	}

	public override void _PhysicsProcess(double delta)
	{
		Input();
		UpdateState(delta);
		Autoload.Stage.PlayerPos = GlobalPosition;
	}

	public void Input()
	{
		if (Godot.Input.IsActionPressed("Shoot"))
		{
			Shoot();
		}

		// While ui_touch is held the target stays frozen and the shield drains 10 per physics
		// frame.
		this.stopFollowing = Godot.Input.IsActionPressed("ui_touch");
		if (!this.stopFollowing)
		{
			this.target = this.GetGlobalMousePosition();
		} else
		{
			ShowShield();
		}

	}

	public void UpdateState(double delta)
	{
		Vector2 dir = target - this.GlobalPosition;

		// Force scales with frame time; at delta 1/60 the push is about 1667 units toward the
		// target.
		this.ApplyForce((dir.Normalized() * (float)( delta * 100000)));
		AngularVelocity = 0;
		RotationDegrees = dir.Angle() * (180/Mathf.Pi) + 90;
	}

	#region CHECKS

	public void CheckShield(double delta)
	{
		// Regenerates one unit per second; the check stops it once the next step would reach 100,
		// so 99.99 stays at 99.99.
		if ((this.Shield + delta) < 100)
		{
			this.Shield += (float) delta;
			EmitSignal(SignalName.ShieldChanged, Shield / 100);
		}
	}

	public void CheckShoot(double delta)
	{
		if (!bulletReady)
		{
			bulletCooldown -= (float)delta;
			if (bulletCooldown <= 0)
			{
				bulletReady = true;
			}
		}
	}

	public void _OnBodyEnteredBullet(Node body)
	{
		if (body.IsInGroup("rocks"))
		{
			lives -= 1;
			EmitSignal(SignalName.LivesChanged, lives);
			if (lives <= 0)
			{
				EmitSignal(SignalName.Dead);
				Hide();
			}
		}
	}

	public void ShowShield()
	{
		if (Shield > 0)
		{
			Node2D shield = this.GetNode<Node2D>("Shield");
			shield.Show();
			CollisionShape2D shieldShape = shield.GetNode<CollisionShape2D>("ShieldSquare");
		
			if (shieldShape.Disabled)
			{
				shieldShape.Disabled = false;
			}
		
			// Shield can drop below zero, e.g. 5 becomes -5, and ShowShield then does nothing
			// until regeneration lifts it above zero.
			Shield -= 10;
			EmitSignal(SignalName.ShieldChanged, Shield / 100);
		}
	}

	#endregion
	
	#region PLAYER ACTIONS
	
	public void Shoot()
	{
		if (bulletReady)
		{
			bulletReady = false;
			bulletCooldown = 0.5f;
		
			Marker2D muzzle = (Marker2D) this.GetNode("Muzzle");
			Node bullet = Autoload.Stage.Spawn(Autoload.Stage.BulletScene, muzzle.GlobalTransform);
					
			bullet.GetNode<CpuParticles2D>("CpuParticles2D").Emitting = true;
		}
	}
	
	#endregion
}
