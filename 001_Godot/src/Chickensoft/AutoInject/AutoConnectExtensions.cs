using System.Collections.Generic;
using Chickensoft.GodotNodeInterfaces;
using Godot;

namespace Chickensoft.AutoInject;

/// <summary>
/// Extensions to help with auto-connecting nodes.
/// </summary>
public static class AutoConnectExtensions
{
  /// <summary>
  /// Assigns a fake node tree to a node that is using the <see cref="AutoConnect"/>
  /// mixin. This makes it possible to provide fake nodes or wrapped nodes for unit
  /// testing.
  /// </summary>
  /// <param name="node">Node that is using <see cref="AutoConnect"/>.</param>
  /// <param name="nodes">Dictionary of fully-qualified node paths and node instances.
  /// Each fully-qualified node path should be unique and the nodes will not inherit
  /// the paths of the previous nodes that they are mimicking. For example, if using
  /// a fake and a "Sprite" node, use: <c>tree["MyNode/Sprite"] = fakeSprite</c></param>
  /// <exception cref="System.InvalidOperationException">An exception will be
  /// thrown if the node isn't using <see cref="AutoConnect"/>.</exception>
  public static void FakeNodeTree(this Node node, Dictionary<string, INode> nodes)
  {
    // Only nodes using the AutoConnect mixin can hold fake nodes, so any other node fails
    // immediately instead of being ignored.
    if (node is not IAutoConnect connector)
    {
      throw new System.InvalidOperationException(
        $"Cannot create a fake node tree on a node without the {nameof(AutoConnect)} mixin."
        );
    }

    // Each call replaces any fake tree assigned earlier on this node; the paths in the dictionary
    // are full paths and are not nested under each other.
    connector.FakeNodes = new FakeNodeTree(node, nodes);
  }
}
