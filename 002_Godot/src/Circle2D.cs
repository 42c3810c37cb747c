/*
 * Draws a filled circle of the given radius and color at its origin.
 */
using Godot;

public partial class Circle2D : Node2D
{
	public float Radius;
	public Color Color;

	public override void _Draw()
	{
		DrawCircle(Vector2.Zero, Radius, Color);
	}
}
