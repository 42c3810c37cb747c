/*
 * A player body that exposes its camera and can be reset to a position.
 */
using Chickensoft.GodotNodeInterfaces;
using Godot;

public interface IPlayer : ICharacterBody2D {
  ICamera2D Camera2D { get; }

  void Reset(Vector2 pos);
}
