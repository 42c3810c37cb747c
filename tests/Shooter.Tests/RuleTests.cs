/// <summary>
/// Checks rock scoring and splitting, shield bar colours and the gap between shots by driving the
/// one running game through Play.
/// </summary>
public class RuleTests
{
    [Fact]
    public void RocksScoreBySizeAndSplitDownToSizeOne()
    {
        NewGame();
        foreach (var size in new[] { 3, 2, 1 })
        {
            // The rocks are read before the explosion, so Except keeps only its children; size 3
            // gives 30 points and two size-2 rocks.
            var (score, rock, old) = (Score, NewRock(size), Group("rocks"));
            rock.Explode();
            Step();
            Assert.Equal(score + size * 10, Score);
            Assert.Equal(Enumerable.Repeat(size - 1f, size > 1 ? 2 : 0), Group("rocks").Except(old).Select(r => ((Rock)r).Size));
        }
    }

    [Fact]
    public void ShieldBarYellowAt70AndRedAt40Percent()
    {
        // Each pair sits on either side of a cut: 0.71 stays green and 0.7 turns yellow.
        foreach (var (value, color) in new[] { (1f, "green"), (0.71f, "green"), (0.7f, "yellow"), (0.41f, "yellow"), (0.4f, "red") })
        {
            Get<Hud>("HUD").UpdateShield(value);
            Assert.Same(GD.Load<Texture2D>($"res://assets/bar_{color}.png"), Get<TextureProgressBar>(Bar + "ShieldBar").TextureProgress);
        }
    }

    [Fact]
    public void ShotsComeHalfASecondApart()
    {
        NewGame();
        var seen = Group("Bullet").ToHashSet();
        // Where is lazy, so this runs as the assert reads it; seen.Add counts only new bullets.
        var frames = Enumerable.Range(1, 70).Where(f => { Press("Shoot"); return Group("Bullet").Count(seen.Add) > 0; });
        // New shots come 30 frames apart.
        Assert.Equal(new[] { 1, 31, 61 }, frames);
    }
}
