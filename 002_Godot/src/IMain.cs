/*
 * Marks the main scene's node as an INode, adding no members.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IMain : INode;
