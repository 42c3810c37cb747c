/*
 * Title screen that turns processing on only once its IGameRepo dependency has resolved, so
 * OnProcess runs with GameRepo available and a fresh jump press can call NextLevel.
 */
using Chickensoft.AutoInject;
using Chickensoft.Introspection;
using Godot;

[Meta(typeof(IAutoNode))]
public partial class Title : Control {
  public override void _Notification(int what) => this.Notify(what);

  [Dependency] public IGameRepo GameRepo => this.DependOn<IGameRepo>();

  public void OnResolved() {
    SetProcess(true);
  }

  public void OnProcess(double delta) {
    // The Jump action starts level 1.
    if (Input.IsActionJustPressed(GameInputs.Jump)) {
      GameRepo.NextLevel();
    }
  }
}
