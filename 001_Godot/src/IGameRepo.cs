/*
 * Disposable game state: an observable level number that NextLevel advances and Reset resets.
 */
using System;
using Chickensoft.Sync.Primitives;

public interface IGameRepo : IDisposable
{
    IAutoValue<int> Level { get; }

    void NextLevel();

    void Reset();
}
