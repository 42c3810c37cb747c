/*
 * Contract for the player body: shield value, reset, and lives, death and shield events.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IPlayer : IRigidBody2D
{
	float Shield { get; set; }

	event Player.LivesChangedEventHandler LivesChanged;

	event Player.DeadEventHandler Dead;

	event Player.ShieldChangedEventHandler ShieldChanged;

	void Reset();
}
