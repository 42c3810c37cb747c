/*
 * Keeps the HUD in sync with the level repository: once dependencies resolve, it subscribes to
 * lives and score, showing one icon per remaining life and the score as text, and disposes both
 * subscriptions on leaving the tree.
 */
using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Chickensoft.Sync.Primitives;
using Godot;

[Meta(typeof(IAutoNode))]
public partial class Hud : MarginContainer
{
    private AutoValue<int>.Binding _updateLifeBinding;
    private AutoValue<int>.Binding _updateScoreBinding;

    public override void _Notification(int what) => this.Notify(what);

    [Node] public IHBoxContainer LifeCounter { get; set; } = default!;
    [Node] public ILabel Score { get; set; } = default!;
    [Dependency] public ILevelRepo LevelRepo => this.DependOn<ILevelRepo>();

    public void OnResolved()
    {
        _updateLifeBinding = LevelRepo.Lives.Bind().OnValue(UpdateLife);

        _updateScoreBinding = LevelRepo.Score.Bind().OnValue(UpdateScore);
    }

    public void OnExitTree()
    {
        // Null-conditional, since the bindings exist only if OnResolved ran.
        _updateLifeBinding?.Dispose();
        _updateScoreBinding?.Dispose();
    }

    public void UpdateLife(int life)
    {
        // Every child must be a TextureRect; with three icons and life 2, icons 0 and 1 show and
        // icon 2 hides.
        for (int i = 0; i < LifeCounter.GetChildCount(); i++)
        {
            (LifeCounter.GetChild(i) as TextureRect)!.Visible = life > i;
        }
    }

    public void UpdateScore(int score)
    {
        Score.Text = $"{score}";
    }
}
