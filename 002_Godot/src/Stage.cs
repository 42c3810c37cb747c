/*
 * Instantiates scenes as its children, starting each one as an IBullet at a transform.
 */
using Godot;

public partial class Stage : Node
{
	[Export] public PackedScene BulletScene;
	public Vector2 PlayerPos;

	public Node Spawn(PackedScene scene, Transform2D transform)
	{
		Node node = scene.Instantiate();
		AddChild(node);
		(node as IBullet).Start(transform);
		return node;
	}
}
