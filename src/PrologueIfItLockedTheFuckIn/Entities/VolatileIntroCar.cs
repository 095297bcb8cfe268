/*
 * Intro car that can be mirrored and explodes when ridden. When flipped, the constructor mirrors
 * the body sprite and each collider's X around the origin, and Added mirrors the wheel image after
 * the base Added has run. On each Update after the base logic, a rider sets off the explosion: the
 * player is launched and killed, bursts, shake, sound and a ring of particles are produced, and
 * the car removes itself.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/VolatileIntroCar")]
public class VolatileIntroCar : IntroCar {
    public readonly bool flipped;
    public VolatileIntroCar(EntityData data, Vector2 offset) : base(data, offset) {
        flipped = data.Bool("flipped");
        if (flipped) {
            bodySprite.FlipX = true;
            foreach (Collider c in ((ColliderList)Collider).colliders) {
                // For example, a collider at X 4 with width 10 becomes -4 - 10 = -14, so it spans
                // -14 to -4, the mirror of 4 to 14.
                c.Position.X *= -1f;
                c.Position.X -= c.Width;
            }
        }
    }
    public override void Added(Scene scene) {
        base.Added(scene);
        if (flipped) {
            wheels.Components.Get<Image>().FlipX = true;
            wheels.Position.X += 6f;
        }
    }
    public override void Update() {
        base.Update();
        if (HasRider()) {
            Seeker.RecoverBlast.Spawn(Position);
            Player player = GetPlayerRider();
            player.ExplodeLaunch(Position);
            player.Die((player.Position - Position).SafeNormalize());
            Level level = SceneAs<Level>();
            level.Displacement.AddBurst(Position, 0.4f, 12f, 36f, 0.5f);
            level.Displacement.AddBurst(Position, 0.4f, 24f, 48f, 0.5f);
            level.Displacement.AddBurst(Position, 0.4f, 36f, 60f, 0.5f);
            level.Shake();
            Audio.Play("event:/new_content/game/10_farewell/puffer_splode", Position);
            // Stepping 0.09424778 radians gives about 67 particles around the circle. Each one is
            // jittered by up to 0.035 radians and placed 12 to 18 pixels from the center.
            for (float angle = 0f; angle < MathHelper.TwoPi; angle += 0.09424778f) {
                Vector2 position = base.Center + Calc.AngleToVector(angle + Calc.Random.Range(-0.034906585f, 0.034906585f), Calc.Random.Range(12, 18));
                level.Particles.Emit(Seeker.P_Regen, position, angle);
            }
            RemoveSelf();
        }
    }
}
