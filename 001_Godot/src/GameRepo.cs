/*
 * Holds the current level as an observable value that starts at 0 and can be advanced or reset.
 */
using System;
using Chickensoft.Sync;
using Chickensoft.Sync.Primitives;

public class GameRepo : IGameRepo, IDisposable
{
  public IAutoValue<int> Level => _level;

  private readonly AutoValue<int> _level = new(0);

  private int _maxLevel = 1;

  public void NextLevel()
  {
    // With _maxLevel at 1, levels cycle 0, 1, 0, so a call at the maximum wraps back to 0.
    if (_level.Value == _maxLevel)
    {
      Reset();
    }
    else
    {
      _level.Value += 1;
    }
  }

  public void Reset()
  {
    _level.Value = 0;
  }

  public void Dispose()
  {
    _level.Dispose();
  }
}
