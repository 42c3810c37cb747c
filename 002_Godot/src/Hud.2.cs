using Godot;

public partial class Hud : CanvasLayer
{
	private int livesMax = 3;
	private int score = 0;
	
	[Signal]
	public delegate void StartGameEventHandler();
	
	public override void _Ready()
	{
	}

	public override void _Process(double delta)
	{
	}

	public void UpdateLives(int lives)
	{
		Label lifeLabel = this.GetNode<Label>("Lives");

		// Icons are children 1 to livesMax of the Lives label; child 0 is skipped.
		for (int i = 0; i < livesMax; i++)
		{
			Sprite2D c = lifeLabel.GetChild<Sprite2D>(i + 1);
			
			// Negative lives hide every icon; more than livesMax still shows only three.
			if (i < lives)
			{
				c.Visible = true;
			} else
			{
				c.Visible = false;
			}
		}
	}

	public void UpdateShield(float shield)
	{
		ProgressBar progress = this.GetNode<ProgressBar>("ShieldBar");
		progress.Value = shield;
	}

	public void UpdateScore(int score)
	{
		Label scoreLabel = this.GetNode<Label>("ScoreLabel");

		// The cached score is only used to format the label.
		this.score = score;
		scoreLabel.Text = $"Score: {this.score}";
	}

	public void _OnStartButtonPressed()
	{
		EmitSignal(SignalName.StartGame);
	}

	public void ShowMessage(string message)
	{
		Label label = this.GetNode<Label>("Message");

		label.Text = message;
		label.Show();
	}

	public void GameOver()
	{
		// The start button must be a child named StartButton for a new round to begin.
		Button button = this.GetNode<Button>("StartButton");
		ShowMessage("Game Over!!");
		button.Show();
	}
}
