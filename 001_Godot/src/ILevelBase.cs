/*
 * Marks a level's root as a 2D node, adding no members.
 */
using Chickensoft.GodotNodeInterfaces;

public interface ILevelBase : INode2D;
