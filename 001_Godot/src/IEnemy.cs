/*
 * Contract for a 2D character body that can be told to take damage.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IEnemy : ICharacterBody2D {
  void TakeDamage();
}
