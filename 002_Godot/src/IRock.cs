/*
 * Contract for rocks: size, screen size, start, explode, and an Exploded event.
 */
using Chickensoft.GodotNodeInterfaces;
using Godot;

public interface IRock : IRigidBody2D
{
	float Size { get; set; }

	void Explode();

	Vector2 screenSize { get; set; }

	void Start(Vector2 position, Vector2 velocity, float _size);

	event Rock.ExplodedEventHandler Exploded;
}
