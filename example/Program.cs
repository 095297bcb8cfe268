// Plays Everest's part: starts the mod, creates each of its entities by id in a level, runs frames, one line a job.
using System;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Celeste.Mod.PrologueIfItLockedTheFuckIn;
using Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;
using Microsoft.Xna.Framework;
using Monocle;

// Every custom entity id is this prefix followed by a name, and Everest.EntityType matches it
// against the ids in each type's CustomEntity attribute.
const string Id = "PrologueIfItLockedTheFuckIn/";
EverestModule module = Everest.LoadModule();
// Logger.Levels is indexed directly, so this line throws KeyNotFoundException unless the module's
// Load set a level for "DrivewayModule".
Console.WriteLine($"Module: loaded, Instance {DrivewayModule.Instance == module}, log level {Logger.Levels["DrivewayModule"]}");

Level level = Everest.NewLevel(Vector2.Zero, out Player player);
// Load passes this EntityID only when the entity's constructor takes three parameters.
var tower = (MirageWatchtower)Everest.Load(level, Id + "MirageWatchtower", new EntityData(), new EntityID("a", 1));
Everest.Frames(level, 10);
// Write without a line end, so the state after 30 more frames is appended to the same line.
Console.Write($"MirageWatchtower: touched, in DoNotLoad {level.Session.DoNotLoad.Contains(tower.ID)}, alpha {tower.Alpha}");
Everest.Frames(level, 30);
Console.WriteLine($", gone {tower.Scene == null}");

// The player's hitbox at x -16 spans x -20 to -12 and y -11 to 0, which keeps it just left of the
// crusher's 16 by 40 box at the origin; the node lies 80 pixels below.
var data = new EntityData { Width = 16, Height = 40, Nodes = [new Vector2(0f, 80f)], Values = { ["flags"] = "a", ["tiletype"] = "3" } };
level = Everest.NewLevel(new Vector2(-16f, 0f), out player);
Entity crusher = Everest.Load(level, Id + "OutroCrusher", data);
Everest.Frames(level, 40);
Console.WriteLine($"OutroCrusher: player came, at node {crusher.Position}, flag set {level.Session.GetFlag("a")}");
// Reuses the level in which flag "a" may now be set; a null Scene means the new crusher removed
// itself during Level.Add, which in these stubs runs Added and Awake at once.
Console.WriteLine($"IntroCrusher: flag set, removed {Everest.Load(level, Id + "IntroCrusher", data).Scene == null}");

level = Everest.NewLevel(new Vector2(-100f, 0f), out player);
crusher = Everest.Load(level, Id + "MidtroCrusher", data);
Everest.Frames(level, 30);
Console.Write($"MidtroCrusher: player away, visible {crusher.Visible}");
// Moves the player's box to x -14 to -6, next to the crusher's left edge.
player.Position.X = -10f;
Everest.Frames(level, 1);
Console.Write($"; player near, visible {crusher.Visible} at x {crusher.X}");
Everest.Frames(level, 65);
Console.WriteLine($"; swept to x {crusher.X}, flag set {level.Session.GetFlag("a")}, gone {crusher.Scene == null}");

// The player's feet sit at y -16, level with the top of the car's upper box, so
// Solid.GetPlayerRider sees a rider wherever their x spans overlap.
level = Everest.NewLevel(new Vector2(0f, -16f), out player);
var car = Everest.Load(level, Id + "VolatileIntroCar", new EntityData { Values = { ["flipped"] = true } });
Everest.Frames(level, 1);
Console.WriteLine($"VolatileIntroCar: ridden, player dead {player.Dead}, car gone {car.Scene == null}");

level = Everest.NewLevel(Vector2.Zero, out player);
Everest.Load(level, Id + "InputWatcher", new EntityData { Values = { ["input"] = "wreckingball" } });
// Each button gets a frame of its own in which only it is released, in this order.
foreach (VirtualButton button in new[] { Input.Jump, Input.Jump, Input.Jump, Input.Dash, Input.Dash, Input.Grab }) {
    Everest.Release(level, button);
}
// Tracker.GetEntity returns null unless some entity added a ConfettiRenderer to the level.
Console.WriteLine($"InputWatcher: J J J X X G, confetti {level.Tracker.GetEntity<SummitCheckpoint.ConfettiRenderer>() != null}");

// Added to the same level, where the player still stands at the origin and Level.Frozen is false,
// so one frame is enough for the touch.
var heart = (FragileCrystalHeart)Everest.Load(level, Id + "FragileCrystalHeart", new EntityData());
Everest.Frames(level, 1);
Console.WriteLine($"FragileCrystalHeart: touched without a dash, collected {heart.collected}");
module.Unload();
Console.WriteLine("Module: unloaded");

// What Everest does for the mod, in one place that the tests use too.
public static class Everest {
    /// <summary>
    /// Static and readonly, so the mod assembly is loaded once by name, on first use of Everest.
    /// </summary>
    public static readonly Assembly Mod = Assembly.Load("PrologueIfItLockedTheFuckIn");

    public static EverestModule LoadModule() {
        // Single throws unless exactly one type of the mod derives from EverestModule, and
        // CreateInstance needs it to have a parameterless constructor.
        var module = (EverestModule)Activator.CreateInstance(Mod.GetTypes().Single(type => type.IsSubclassOf(typeof(EverestModule))));
        module.Load();
        return module;
    }

    /// <summary>
    /// Types without the attribute give null, which never equals true; Single throws when no type
    /// or several types list the id.
    /// </summary>
    public static Type EntityType(string id) => Mod.GetTypes().Single(type => type.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(id) == true);

    // Creates the entity with the constructor it declares and adds it to the level.
    public static Entity Load(Level level, string id, EntityData data, EntityID entityID = default) {
        // Single throws unless the type declares exactly one public constructor.
        ConstructorInfo constructor = EntityType(id).GetConstructors().Single();
        // Exceptions thrown by the constructor come out wrapped in TargetInvocationException,
        // which the InputWatcher test relies on; the offset is always zero, so the entity sits at
        // data.Position.
        var entity = (Entity)constructor.Invoke(constructor.GetParameters().Length == 3 ? [data, Vector2.Zero, entityID] : [data, Vector2.Zero]);
        // The stub Scene.Add runs Added and then Awake at once, so the returned entity may already
        // have a null Scene.
        level.Add(entity);
        return entity;
    }

    public static Level NewLevel(Vector2 playerAt, out Player player) {
        // A new Level comes with a new Session, so its flags and DoNotLoad start empty.
        var level = new Level();
        level.Add(player = new Player(playerAt));
        return level;
    }

    public static void Frames(Level level, int count) {
        for (int i = 0; i < count; i++) {
            // Each update is one frame of Engine.DeltaTime, 1/60 s, so 60 frames make one second.
            level.Update();
        }
    }

    // The button is released for one frame.
    public static void Release(Level level, VirtualButton button) {
        // Released holds for exactly one update and is cleared after it, so each call counts as
        // one release seen by one frame.
        button.Released = true;
        level.Update();
        button.Released = false;
    }
}
