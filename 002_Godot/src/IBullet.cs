/*
 * Contract for player bullets placed and aimed from a single transform.
 */
using Chickensoft.GodotNodeInterfaces;
using Godot;

public interface IBullet : IArea2D
{
	void Start(Transform2D _transform);
}
