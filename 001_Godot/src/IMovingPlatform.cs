/*
 * Marks a moving platform as a 2D node, adding no members.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IMovingPlatform : INode2D;
