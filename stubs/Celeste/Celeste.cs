// Stand-in for Celeste, the game, not the game: the members the mod uses. Sound, particles, displacement, shake and rumble do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class EntityData {
    public Vector2 Position;
    public int Width, Height;
    public Vector2[] Nodes;
    public Dictionary<string, object> Values = new();
    public string Attr(string key, string defaultValue) => Values.TryGetValue(key, out object value) ? value.ToString() : defaultValue;
    public bool Bool(string key) => Values.TryGetValue(key, out object value) && (bool)value;
}

public record struct EntityID(string Level, int ID);

public class Session {
    public HashSet<EntityID> DoNotLoad = new();
    public HashSet<string> Flags = new();
    public bool GetFlag(string flag) => Flags.Contains(flag);
    public void SetFlag(string flag, bool val = true) => _ = val ? Flags.Add(flag) : Flags.Remove(flag);
}

public class Level : Scene {
    public Session Session = new();
    public bool Frozen;
    public ParticleSystem Particles = new(), ParticlesFG = new();
    public DisplacementRenderer Displacement = new();
    public void Shake() {}
}

public class DisplacementRenderer {
    public void AddBurst(Vector2 position, float duration, float radiusFrom, float radiusTo, float alpha) {}
}

public class Player : Entity {
    public bool Dead;
    public Player(Vector2 position) : base(position) {
        Collider = new Hitbox(8f, 11f, -4f, -11f);
    }
    /// <summary>
    /// Does nothing here, whereas the game's ExplodeLaunch flings the player away from the given
    /// point.
    /// </summary>
    public void ExplodeLaunch(Vector2 from) {}
    /// <summary>
    /// Only sets Dead, whereas the game's Die starts the death sequence and returns a dead body.
    /// </summary>
    public void Die(Vector2 direction) => Dead = true;
}

public class Solid : Entity {
    public int SurfaceSoundIndex;
    public Solid(Vector2 position, float width, float height, bool safe) : base(position) {
        Collider = new Hitbox(width, height, 0f, 0f);
    }
    /// <summary>
    /// Only sets the position, whereas the game's Solid.MoveTo also carries riding actors and
    /// pushes actors in the way.
    /// </summary>
    public void MoveTo(Vector2 position) => Position = position;
    public bool HasRider() => GetPlayerRider() != null;
    // A player rides when one pixel lower it would touch this.
    public Player GetPlayerRider() => Scene.Tracker.GetEntity<Player>() is Player player && player.Overlaps(this, 1f) ? player : null;
}

public class IntroCrusher(EntityData data, Vector2 offset) : Solid(data.Position + offset, data.Width, data.Height, safe: true) {
    public string levelFlags = data.Attr("flags", "");
}

public class IntroCar : Solid {
    public Image bodySprite = new();
    public Entity wheels;
    public IntroCar(EntityData data, Vector2 offset) : base(data.Position + offset, 0f, 0f, safe: true) {
        Collider = new ColliderList(new Hitbox(24f, 4f, -16f, -16f), new Hitbox(16f, 4f, 8f, -10f));
        Add(bodySprite);
    }
    public override void Added(Scene scene) {
        base.Added(scene);
        wheels = new Entity(Position);
        wheels.Add(new Image());
        scene.Add(wheels);
    }
}

public class HeartGem : Entity {
    public Sprite sprite;
    public Wiggler ScaleWiggler;
    public bool autoPulse = true, collected;
    public HeartGem(EntityData data, Vector2 offset) : base(data.Position + offset) {
        Collider = new Hitbox(16f, 16f, -8f, -8f);
    }
    public override void Awake(Scene scene) {
        Add(sprite = GFX.SpriteBank.Create("heartgem0"));
        sprite.Play("spin");
        Add(ScaleWiggler = Wiggler.Create(0.5f, 4f));
    }
    public void Collect(Player player) => collected = true;
}

public class PlayerCollider(Action<Player> onCollide) : Component {
    public override void Update() {
        if (Entity.Collidable && Entity.Scene.Tracker.GetEntity<Player>() is Player player && Entity.Overlaps(player, 0f)) {
            onCollide(player);
        }
    }
}

public class TalkComponent : Component {
    public TalkComponent(Rectangle bounds, Vector2 drawAt, Action<Player> onTalk) {}
}

public class TileInterceptor : Component {
    public TileInterceptor(TileGrid grid, bool highPriority) {}
}

public class SoundSource : Component {
    public void Play(string path, string param) {}
    public void Param(string param, float value) {}
    public void Stop() {}
}

public static class Audio {
    public static void Play(string path, Vector2 position) {}
}

public static class Input {
    public static VirtualButton Dash = new(), Jump = new(), Grab = new();
    public static void Rumble(RumbleStrength strength, RumbleLength length) {}
}

public enum RumbleStrength { Strong }

public enum RumbleLength { Medium }

public static class GFX {
    public static SpriteBank SpriteBank = new();
    public static Autotiler FGAutotiler = new();
}

public class Autotiler {
    public class Generated {
        public TileGrid TileGrid = new();
    }
    /// <summary>
    /// Ignores its arguments and returns an empty grid, whereas Celeste autotiles a box of that
    /// tile type and size.
    /// </summary>
    public Generated GenerateBox(char id, int tilesX, int tilesY) => new();
}

// Here a digit tile type sounds as the surface of its number.
public static class SurfaceIndex {
    public static Dictionary<char, int> TileToIndex = "0123456789".ToDictionary(c => c, c => c - '0');
}

public class FallingBlock {
    public static ParticleType P_FallDustA = new(), P_LandDust = new();
}

public class Seeker {
    public static ParticleType P_Regen = new();
    public static class RecoverBlast {
        public static void Spawn(Vector2 position) {}
    }
}

public class SummitCheckpoint {
    public class ConfettiRenderer(Vector2 position) : Entity(position) {}
}
