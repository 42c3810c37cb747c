// Stands in for the [SceneTree] generator's typed accessors, as it derives them from hud.tscn.
using Godot;

public partial class Hud
{
    /// <summary>
    /// Each read of _ builds a new accessor; the nested classes follow the HUD's container nesting,
    /// so _.MarginContainer.HBoxContainer.ScoreLabel looks up MarginContainer, then HBoxContainer,
    /// then ScoreLabel, one GetNode per step.
    /// </summary>
    private HudNodes _ => new(this);

    private class HudNodes(Node n)
    {
        public VBoxNodes VBoxContainer => new(n.GetNode("VBoxContainer"));
        public Timer Timer => n.GetNode<Timer>("Timer");
        public MarginNodes MarginContainer => new(n.GetNode("MarginContainer"));
    }

    private class VBoxNodes(Node n)
    {
        public Label Message => n.GetNode<Label>("Message");
        public Button StartButton => n.GetNode<Button>("StartButton");
    }

    private class MarginNodes(Node n)
    {
        public HBoxNodes HBoxContainer => new(n.GetNode("HBoxContainer"));
    }

    private class HBoxNodes(Node n)
    {
        public TextureProgressBar ShieldBar => n.GetNode<TextureProgressBar>("ShieldBar");
        public Label ScoreLabel => n.GetNode<Label>("ScoreLabel");
        public LivesNodes LivesCounter => new(n.GetNode("LivesCounter"));
    }

    private class LivesNodes(Node n)
    {
        /// <summary>
        /// Casts the wrapped node, so a LivesCounter that is not an HBoxContainer throws
        /// InvalidCastException here.
        /// </summary>
        public HBoxContainer Get() => (HBoxContainer)n;
    }
}
