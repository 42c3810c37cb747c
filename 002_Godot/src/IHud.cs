/*
 * Contract for the HUD showing lives, shield, score and messages, and raising StartGame.
 */
using Chickensoft.GodotNodeInterfaces;

public interface IHud : ICanvasLayer
{
	void UpdateLives(int lives);

	void UpdateShield(float shield);

	void UpdateScore(int score);

	void ShowMessage(string message);

	void GameOver();

	event Hud.StartGameEventHandler StartGame;
}
