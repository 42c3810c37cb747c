/// <summary>
/// The input map's action names.
/// </summary>
public class GameInputs {
  public const string Left = "left";
  public const string Right = "right";
  public const string Up = "up";
  public const string Down = "down";
  public const string Jump = "jump";
}
