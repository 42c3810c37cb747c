/*
 * Contract for enemies that track a player target and take damage.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IEnemy : IArea2D
{
	IPlayer Target { get; set; }

	void TakeDamage(double amount);
}
