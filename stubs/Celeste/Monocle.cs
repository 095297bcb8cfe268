// Stand-in for Monocle, Celeste's engine, not the engine: entities, components and frames as the mod uses them. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RectangleF = System.Drawing.RectangleF;

namespace Monocle;

public class Entity {
    public Vector2 Position;
    public Scene Scene;
    public Collider Collider;
    public bool Collidable = true, Visible = true;
    public int Depth;
    public ComponentList Components = new();
    public Entity() {}
    public Entity(Vector2 position) {
        Position = position;
    }
    public float X => Position.X;
    public float Width => Collider.Width;
    public float Bottom => Position.Y + Collider.Position.Y + Collider.Height;
    public Vector2 Center => Position + Collider.Position + new Vector2(Collider.Width, Collider.Height) / 2f;
    public T SceneAs<T>() where T : Scene => (T)Scene;
    public void Add(Component component) {
        component.Entity = this;
        Components.Add(component);
    }
    public virtual void Added(Scene scene) {
        Scene = scene;
    }
    public virtual void Awake(Scene scene) {}
    public virtual void Update() {
        foreach (Component component in Components.ToArray()) {
            if (component.Active) {
                component.Update();
            }
        }
    }
    /// <summary>
    /// Removes at once and clears Scene, whereas Monocle queues the removal until the scene updates
    /// its entity lists.
    /// </summary>
    public void RemoveSelf() {
        Scene?.Tracker.Entities.Remove(this);
        Scene = null;
    }
    // Whether this entity, dy lower, overlaps the other.
    public bool Overlaps(Entity other, float dy) => Boxes(dy).Any(box => other.Boxes(0f).Any(box.IntersectsWith));
    private IEnumerable<RectangleF> Boxes(float dy) => (Collider is ColliderList list ? list.colliders : [Collider])
        .Select(c => new RectangleF(Position.X + c.Position.X, Position.Y + dy + c.Position.Y, c.Width, c.Height));
}

public class Component {
    public Entity Entity;
    public bool Active = true;
    public virtual void Update() {}
}

public class ComponentList : List<Component> {
    public void RemoveAll<T>() => RemoveAll(component => component is T);
    public T Get<T>() => this.OfType<T>().FirstOrDefault();
}

public class Tracker {
    public List<Entity> Entities = new();
    public T GetEntity<T>() => Entities.OfType<T>().FirstOrDefault();
}

public class Scene {
    public Tracker Tracker = new();
    /// <summary>
    /// Adds at once and calls Awake right after Added, whereas Monocle queues the entity and calls
    /// Awake only after the whole batch has been added.
    /// </summary>
    public void Add(Entity entity) {
        Tracker.Entities.Add(entity);
        entity.Added(this);
        if (entity.Scene == this) {
            entity.Awake(this);
        }
    }
    // One frame: each entity still in the scene updates.
    public void Update() {
        foreach (Entity entity in Tracker.Entities.ToArray()) {
            if (entity.Scene == this) {
                entity.Update();
            }
        }
    }
}

public class Collider {
    public Vector2 Position;
    public float Width, Height;
}

public class Hitbox : Collider {
    public Hitbox(float width, float height, float x, float y) {
        (Width, Height, Position) = (width, height, new Vector2(x, y));
    }
}

public class ColliderList(params Collider[] colliders) : Collider {
    public Collider[] colliders = colliders;
}

public class Image : Component {
    public Vector2 Position;
    public bool FlipX;
}

public class TileGrid : Image {}

// Every animation is one second long and loops.
public class Sprite : Image {
    public Action<string> OnLoop;
    public string CurrentAnimationID;
    public bool Animating;
    private float time;
    public void Play(string id) => (CurrentAnimationID, Animating) = (id, true);
    public void Stop() => Animating = false;
    public void SetColor(Color color) {}
    public override void Update() {
        if (Animating && (time += Engine.DeltaTime) >= 1f) {
            time = 0f;
            OnLoop?.Invoke(CurrentAnimationID);
        }
    }
}

public class SpriteBank {
    /// <summary>
    /// Ignores the id and returns a bare sprite, whereas Monocle builds one from the sprite data
    /// registered under that id.
    /// </summary>
    public Sprite Create(string id) => new();
}

public class Coroutine(IEnumerator routine) : Component {
    public override void Update() => Active = routine.MoveNext();
}

public class Shaker(float time, bool randomDirection, Action<Vector2> onShake) : Component {
    public override void Update() {
        Active = (time -= Engine.DeltaTime) > 0f;
        onShake(Active ? new Vector2(Calc.Random.Next(-1, 2), randomDirection ? Calc.Random.Next(-1, 2) : 0) : Vector2.Zero);
    }
}

public class Wiggler(float duration, float frequency, Action<float> onChange) : Component {
    private float time;
    public static Wiggler Create(float duration, float frequency, Action<float> onChange = null) => new(duration, frequency, onChange) { Active = false };
    public void Start() => (time, Active) = (0f, true);
    public override void Update() {
        Active = (time += Engine.DeltaTime) < duration;
        onChange?.Invoke(Active ? MathF.Sin(time * frequency * MathF.Tau) * (1f - time / duration) : 0f);
    }
}

public class ParticleType {}

public class ParticleSystem {
    public void Emit(ParticleType type, Vector2 position, float direction) {}
    public void Emit(ParticleType type, int amount, Vector2 position, Vector2 range, float direction) {}
}

public class VirtualButton {
    public bool Released;
}

public static class Engine {
    /// <summary>
    /// Fixed, so every frame lasts 1/60 s, whereas Monocle computes the delta each frame from
    /// elapsed time and the time rate.
    /// </summary>
    public static float DeltaTime = 1f / 60f;
}

public static class Ease {
    public static float CubeIn(float t) => t * t * t;
    public static float QuadIn(float t) => t * t;
}

public static class Calc {
    public static Random Random = new();
    public static float Approach(float value, float target, float step) => value < target ? Math.Min(value + step, target) : Math.Max(value - step, target);
    public static Vector2 AngleToVector(float angle, float length) => new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * length;
    public static float NextFloat(this Random random, float max) => (float)random.NextDouble() * max;
    public static float Range(this Random random, float min, float max) => min + random.NextFloat(max - min);
    public static float NextAngle(this Random random) => random.NextFloat(MathF.Tau);
    public static Vector2 SafeNormalize(this Vector2 vector) => vector == Vector2.Zero ? vector : Vector2.Normalize(vector);
}
