/*
 * Rock whose size sets its scale, radius and speed; any body-shape contact explodes it, emitting
 * Exploded when size is at least 1, and it frees itself either way.
 */
using Godot;

public partial class Rock : RigidBody2D, IRock
{
	public float Size { get; set; }
	private int RadiusPerSize = 25;
	public Vector2 screenSize { get; set; }
	
	[Signal]
	public delegate void ExplodedEventHandler(int size, float radius, Vector2 position, Vector2 velocity);

	public override void _Ready()
	{
		
	}

	public override void _Process(double delta)
	{
	
	}

	public override void _PhysicsProcess(double delta)
	{
		
	}

	public void Start(Vector2 position, Vector2 velocity, float _size)
	{
		this.Size = _size;
		this.RadiusPerSize = 25;
		this.GlobalPosition = position;
		this.Scale = new Vector2(Size, Size);
		
		// Radius is 25 per size unit, e.g. size 2 gives 50, applied to both the drawn circle and a
		// fresh collision shape.
		float radius = RadiusPerSize * Size;
		Circle2D rockCircle = this.GetNode<Circle2D>("Rock");
		rockCircle.Radius = radius;
		rockCircle.Color = Colors.Gray;
		
		CircleShape2D shape = new CircleShape2D();
		
		shape.Radius = radius;
		this.GetNode<CollisionShape2D>("CollisionShape2D").Shape = shape;
		// Direction is randomly rotated and speed scales by 1.5/Size, so a size-3 rock moves at
		// half the given velocity.
		this.LinearVelocity = velocity.Rotated((float) GD.RandRange(0, 2 * Mathf.Pi)) * (1.5f / Size);
	}

	public void Explode()
	{
		if (Size >= 1)
		{
			EmitSignal(SignalName.Exploded, Size, RadiusPerSize * Size, this.GlobalPosition, LinearVelocity);
		}
		QueueFree();
	}

	// Called from outside by godot. Do not remove. C# should technically not require this.
	public void _OnBodyShapeEntered(int bodyRid, Node body, int bodyShapeIndex, int localShapeIndex)
	{
		Explode();
	}

	public void _OnExitedScreen()
	{
		QueueFree();
	}
}
