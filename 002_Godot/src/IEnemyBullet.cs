/*
 * Contract for enemy bullets started from a position and direction.
 */
using Chickensoft.GodotNodeInterfaces;
using Godot;

public interface IEnemyBullet : IArea2D
{
	void Start(Vector2 _pos, Vector2 _dir);
}
