/*
 * Tracks a level's lives and score as observable values, logging each change, and raises Died when
 * a life update leaves lives at zero or below. Every life change goes through SetLife, which
 * starts from 3 and is restored to 3 by ResetLifes.
 */
using Chickensoft.Sync.Primitives;
using System;
public class LevelRepo : ILevelRepo, IDisposable
{
    private readonly AutoValue<int> _lives = new(3);
    private readonly AutoValue<int> _score = new(0);
    private bool _disposedValue;

    public IAutoValue<int> Lives => _lives;
    public IAutoValue<int> Score => _score;

    public event Action Died;

    private void SetLife(int lives)
    {
        _lives.Value = lives;
        Godot.GD.Print("No. of lives left: " + _lives.Value);

        // The check runs on every update, so decrementing from 0 to -1 raises Died again.
        if (_lives.Value <= 0)
        {
            Died?.Invoke();
        }
    }
    public void ResetLifes()
    {
        SetLife(3);
    }
    public void DecrementLifes()
    {
        SetLife(_lives.Value - 1);
    }
    public void AddScore(int score)
    {
        _score.Value += score;

        Godot.GD.Print("Score: " + _score.Value);
    }

    protected void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls do nothing.
        if (!_disposedValue)
        {
            if (disposing)
            {
                _lives.Dispose();
                _score.Dispose();
            }
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
