/*
 * Disposable per-level state: observable lives and score, a Died event, and changes to them.
 */
using System;
using Chickensoft.Sync.Primitives;

public interface ILevelRepo : IDisposable
{
    IAutoValue<int> Lives { get; }
    IAutoValue<int> Score { get; }

    event Action Died;

    void ResetLifes();
    void DecrementLifes();
    void AddScore(int score);
}
