/*
 * Checks each custom entity of the mod with xUnit, driving it through the Everest helper in
 * Program.cs. Each test builds a fresh Level with the player at a chosen spot and loads the entity
 * by its id. It then runs frames or releases buttons, and asserts on position, visibility, session
 * flags and whether the entity is still in the scene. Timings count in the stubs' fixed frames of
 * 1/60 second, and Input's buttons and Logger's levels are static, so they persist from one test
 * to the next.
 */
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.PrologueIfItLockedTheFuckIn;
using Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

public class JobTests {
    const string Id = "PrologueIfItLockedTheFuckIn/";

    [Fact]
    public void ModuleLoadsAndIdsLeadToEntities() {
        EverestModule module = Everest.LoadModule();
        // Same reference: the module's Load must store this very instance in
        // DrivewayModule.Instance.
        Assert.Same(module, DrivewayModule.Instance);
        Assert.Equal(LogLevel.Info, Logger.Levels["DrivewayModule"]);
        module.Unload();
        var entities = Everest.Mod.GetTypes().Where(type => type.IsSubclassOf(typeof(Entity)));
        // Exactly seven types of the mod derive from Entity. Each one's id is the prefix plus its
        // name with every trailing '2' trimmed, so a type named Foo2 is looked up as Foo.
        Assert.Equal(7, entities.Count());
        foreach (var type in entities) {
            Assert.Equal(type, Everest.EntityType(Id + type.Name.TrimEnd('2')));
        }
    }

    [Fact]
    public void WatchtowerFadesAwayForTheSessionWhenTouched() {
        Level level = Everest.NewLevel(Vector2.Zero, out _);
        var tower = (MirageWatchtower)Everest.Load(level, Id + "MirageWatchtower", new EntityData(), new EntityID("a", 1));
        // 15 frames are a quarter second; the tolerance of 0.01 allows the alpha to be reached by
        // float steps.
        Everest.Frames(level, 15);
        Assert.Contains(tower.ID, level.Session.DoNotLoad);
        Assert.Null(tower.Components.Get<TalkComponent>());
        Assert.Equal(0.5f, tower.Alpha, 0.01f);
        Everest.Frames(level, 16);
        Assert.Null(tower.Scene);
    }

    [Fact]
    public void OutroCrusherFallsToItsNodeOnceThePlayerComes() {
        // Flags are comma separated, and both "a" and "b" must end up set.
        var data = new EntityData { Width = 32, Height = 24, Nodes = [new Vector2(0f, 80f)], Values = { ["flags"] = "a,b", ["tiletype"] = "3" } };
        // At x -17 the player's box spans x -21 to -13; the move to -16 shifts it one pixel right,
        // to -20 to -12, which is the case that makes the crusher fall.
        Level level = Everest.NewLevel(new Vector2(-17f, 0f), out Player player);
        Entity crusher = Everest.Load(level, Id + "OutroCrusher", data);
        Everest.Frames(level, 60);
        Assert.Equal(0f, crusher.Position.Y);
        player.Position.X = -16f;
        Everest.Frames(level, 33);
        Assert.Equal(80f, crusher.Position.Y);
        Assert.True(level.Session.GetFlag("a") && level.Session.GetFlag("b"));
        // With only "b" still set, the reload must start at its node, so either flag alone marks
        // the crusher as already fallen.
        level.Session.Flags.Remove("a");
        Assert.Equal(80f, Everest.Load(level, Id + "OutroCrusher", data).Position.Y);
    }

    [Fact]
    public void IntroCrusherIsGoneOnlyWhenOneOfItsFlagsIsSet() {
        var data = new EntityData { Values = { ["flags"] = "a,b" } };
        Level level = Everest.NewLevel(Vector2.Zero, out _);
        // The crusher stays in the scene while neither flag is set; setting only "b" then makes
        // the next one remove itself.
        Assert.Same(level, Everest.Load(level, Id + "IntroCrusher", data).Scene);
        level.Session.SetFlag("b");
        Assert.Null(Everest.Load(level, Id + "IntroCrusher", data).Scene);
    }

    [Fact]
    public void MidtroCrusherAppearsAndSweepsWhenThePlayerComes() {
        var data = new EntityData { Width = 16, Height = 40, Values = { ["flags"] = "a,b", ["tiletype"] = "1" } };
        Level level = Everest.NewLevel(new Vector2(-17f, 0f), out Player player);
        Entity crusher = Everest.Load(level, Id + "MidtroCrusher", data);
        Everest.Frames(level, 30);
        Assert.False(crusher.Visible || crusher.Collidable);
        player.Position.X = 16f;
        Everest.Frames(level, 1);
        Assert.True(crusher.Visible && crusher.Collidable);
        // One frame after the player arrives, the crusher shows up far to the left, between x -328
        // and -327, then needs 62 frames to reach x 328.
        Assert.InRange(crusher.X, -328f, -327f);
        Everest.Frames(level, 62);
        Assert.Equal(328f, crusher.X);
        Assert.Null(crusher.Scene);
        Assert.True(level.Session.GetFlag("a") && level.Session.GetFlag("b"));
        level.Session.Flags.Remove("a");
        // Only "b" is set here, and the new crusher still removes itself at once.
        Assert.Null(Everest.Load(level, Id + "MidtroCrusher", data).Scene);
    }

    [Fact]
    public void FlippedCarMirrorsAndBlowsUpUnderARider() {
        Level level = Everest.NewLevel(new Vector2(100f, -16f), out Player player);
        var car = (IntroCar)Everest.Load(level, Id + "VolatileIntroCar", new EntityData { Values = { ["flipped"] = true } });
        // Built directly and never added to a scene, as the unflipped reference.
        var plain = (ColliderList)new IntroCar(new EntityData(), Vector2.Zero).Collider;
        // A flipped box's x must equal minus the plain box's x plus width; the plain box at -16,
        // 24 wide, gives -(-16 + 24) = -8.
        Assert.Equal(plain.colliders.Select(box => -box.Position.X - box.Width), ((ColliderList)car.Collider).colliders.Select(box => box.Position.X));
        Assert.True(car.bodySprite.FlipX && car.wheels.Components.Get<Image>().FlipX);
        Assert.Equal(6f, car.wheels.X);
        Everest.Frames(level, 5);
        Assert.False(player.Dead);
        player.Position.X = 0f;
        Everest.Frames(level, 1);
        Assert.True(player.Dead);
        Assert.Null(car.Scene);
    }

    [Fact]
    public void InputWatcherThrowsConfettiOnlyForItsCode() {
        Level level = Everest.NewLevel(Vector2.Zero, out _);
        // An input other than the one the watcher expects makes its constructor throw, and
        // reflection wraps that exception.
        var error = Assert.Throws<TargetInvocationException>(() => Everest.Load(level, Id + "InputWatcher", new EntityData { Values = { ["input"] = "x" } }));
        Assert.Equal("what the hell are you doing", error.InnerException.Message);
        Everest.Load(level, Id + "InputWatcher", new EntityData { Values = { ["input"] = "wreckingball" } });
        // No suffix of these releases reads J J J X X G; only the Grab after them ends the run in
        // that code, the one Program.cs enters.
        foreach (char input in "GJJXJXJJJXX") {
            Everest.Release(level, input == 'J' ? Input.Jump : input == 'X' ? Input.Dash : Input.Grab);
        }
        Assert.Null(level.Tracker.GetEntity<SummitCheckpoint.ConfettiRenderer>());
        Everest.Release(level, Input.Grab);
        Assert.NotNull(level.Tracker.GetEntity<SummitCheckpoint.ConfettiRenderer>());
    }

    [Fact]
    public void HeartIsCollectedByATouchUnlessFrozenAndShakesOnSpin() {
        Level level = Everest.NewLevel(Vector2.Zero, out _);
        var heart = (FragileCrystalHeart)Everest.Load(level, Id + "FragileCrystalHeart", new EntityData());
        // While the level is frozen, five frames of touching must not collect the heart.
        level.Frozen = true;
        Everest.Frames(level, 5);
        Assert.False(heart.collected);
        level.Frozen = false;
        Everest.Frames(level, 1);
        Assert.True(heart.collected);
        Assert.Equal(Vector2.Zero, heart.sprite.Position);
        // By now the level has run 63 frames, past the one second after which the stub Sprite
        // fires OnLoop for the spinning heart.
        Everest.Frames(level, 57);
        Assert.NotEqual(Vector2.Zero, heart.sprite.Position);
    }
}
