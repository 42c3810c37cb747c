/*
 * A pickup area: Init sets its type and position, and Notify routes the ready and exit-tree
 * notifications to hooks that add and remove the body-entered handler; when an IPlayer enters, the
 * handler raises PickedUp and queues the item to be freed.
 */
using System;
using Chickensoft.AutoInject;
using Chickensoft.Introspection;
using Godot;

[Meta(typeof(IAutoNode))]
public partial class Item : Area2D {
  public override void _Notification(int what) => this.Notify(what);

  public event Action? PickedUp;

  public string Type { get; private set; } = "";

  public void Init(string type, Vector2 position) {
    Type = type;
    Position = position;
  }

  public void OnReady() {
    BodyEntered += OnBodyEntered;
  }

  public void OnExitTree() {
    BodyEntered -= OnBodyEntered;
  }

  public void OnBodyEntered(Node2D body) {
    if (body is IPlayer) {
      PickedUp?.Invoke();
      QueueFree();
    }
  }
}
