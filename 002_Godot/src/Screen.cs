/*
 * Records the visible viewport size once, when the node becomes ready.
 */
using Godot;

public partial class Screen : Node
{
	public Vector2 screen;

	public override void _Ready()
	{
		screen = GetViewport().GetVisibleRect().Size;
	}
}
