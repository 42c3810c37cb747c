/*
 * Builds a level at runtime and connects its gameplay events to shared repositories. Setup creates
 * the level and player repos, and OnResolved provides them to descendant nodes. OnReady places the
 * player at the spawn marker, limits the camera horizontally, replaces the hidden Items tiles with
 * item and door scenes, and adds ladder shapes from World tiles. OnExitTree removes the handlers
 * and then disposes both repos.
 */
using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Godot;
using System.Diagnostics.CodeAnalysis;

[Meta(typeof(IAutoNode))]
public partial class LevelBase : Node2D, IProvide<ILevelRepo>, IProvide<IPlayerRepo>, ILevelBase
{
	/// <summary>
	/// Both scenes are loaded once per level instance and then instantiated once for each matching
	/// tile in SpawnItems.
	/// </summary>
	private PackedScene itemScene = GD.Load<PackedScene>("res://src/items/item.tscn");
	private PackedScene doorScene = GD.Load<PackedScene>("res://src/items/door.tscn");
	[Dependency] public IGameRepo GameRepo => this.DependOn<IGameRepo>();

	[Node] public IPlayer Player { get; set; } = default!;
	[Node] public ITileMapLayer Items { get; set; } = default!;
	[Node] public ITileMapLayer World { get; set; } = default!;
	[Node] public IMarker2D SpawnPoint { get; set; } = default!;
	[Node] public IAudioStreamPlayer ItemPickupAudioPlayer { get; set; } = default!;
	[Node] public IArea2D Ladders { get; set; } = default!;

	public ILevelRepo LevelRepo { get; set; } = default!;
	/// <summary>
	/// Descendants that depend on ILevelRepo or IPlayerRepo receive these instances after
	/// OnResolved calls Provide.
	/// </summary>
	ILevelRepo IProvide<ILevelRepo>.Value() => LevelRepo;
	public IPlayerRepo PlayerRepo { get; set; } = default!;
	IPlayerRepo IProvide<IPlayerRepo>.Value() => PlayerRepo;

	public override void _Notification(int what) => this.Notify(what);

	public void Setup()
	{
		// This is called before OnReady because of the IAutoNode interface.
		LevelRepo = new LevelRepo();
		PlayerRepo = new PlayerRepo();
	}

	public void OnReady()
	{
		// Hide the items layer, as we will spawn items manually in SpawnItems
		Items.Hide();
		Player.Reset(SpawnPoint.Position);

		LevelRepo.Died += OnPlayerDied;

		SetCameraLimits();
		SpawnItems();
		CreateLadders();

		Ladders.BodyEntered += OnLaddersBodyEntered;
		Ladders.BodyExited += OnLaddersBodyExited;
	}

	public void OnResolved() => this.Provide();

	public void OnExitTree()
	{
		LevelRepo.Died -= OnPlayerDied;

		Ladders.BodyEntered -= OnLaddersBodyEntered;
		Ladders.BodyExited -= OnLaddersBodyExited;

		LevelRepo.Dispose();
		PlayerRepo.Dispose();
	}

	public void SetCameraLimits()
	{
		var rect = World.GetUsedRect();
		var tileSize = World.TileSet.TileSize;

		// The limits add five tiles of padding on each side of the used area. With a used rect
		// from x 0 to 40 and 16-pixel tiles, the left limit is -80 and the right limit is 720
		// pixels.
		Player.Camera2D.LimitLeft = (rect.Position.X - 5) * tileSize.X;
		Player.Camera2D.LimitRight = (rect.End.X + 5) * tileSize.X;
	}

	public void SpawnItems()
	{
		foreach (var coordinates in Items.GetUsedCells())
		{
			// The tile's "type" custom data picks the scene: "door" spawns a door, and any other
			// value becomes the item's type.
			var type = (string)Items.GetCellTileData(coordinates).GetCustomData("type");
			if (type == "door")
			{
				var door = doorScene.Instantiate<Area2D>();
				AddChild(door);
				door.Position = Items.MapToLocal(coordinates);
				door.BodyEntered += OnDoorEntered;
			}
			else
			{
				var item = itemScene.Instantiate<Item>();
				AddChild(item);
				item.Init(type, Items.MapToLocal(coordinates));
				item.PickedUp += OnItemPickedUp;
			}
		}
	}

	public void CreateLadders()
	{
		foreach (var coordinates in World.GetUsedCells())
		{
			var type = World.GetCellTileData(coordinates).GetCustomData("special").AsString();
			if (type == "ladder")
			{
				// Each ladder tile gets its own 8 by 16 rectangle inside the one Ladders area, so
				// touching any ladder tile raises that area's body events.
				var ladder = new CollisionShape2D();
				Ladders.AddChild(ladder);
				ladder.Position = World.MapToLocal(coordinates);
				var shape = new RectangleShape2D
				{
					Size = new Vector2(8, 16)
				};
				ladder.Shape = shape;
			}
		}
	}

	public void OnItemPickedUp()
	{
		ItemPickupAudioPlayer.Play();
		LevelRepo.AddScore(1);
	}

	public void OnDoorEntered(Node2D other)
	{
		// Only the player advances the level; any other body entering the door is ignored.
		if (other is IPlayer)
		{
			GameRepo.NextLevel();
		}
	}

	public void OnPlayerDied()
	{
		GameRepo.Reset();
	}

	public void OnLaddersBodyEntered(Node2D other)
	{
		if (other is IPlayer)
		{
			PlayerRepo.ChangeOnLadder(true);
		}
	}

	public void OnLaddersBodyExited(Node2D other)
	{
		if (other is IPlayer)
		{
			PlayerRepo.ChangeOnLadder(false);
		}
	}
}
