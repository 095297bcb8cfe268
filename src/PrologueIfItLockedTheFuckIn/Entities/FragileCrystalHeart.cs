/*
 * Crystal heart variant that replaces the heart's player collision with its own handler and adds a
 * random jitter to each pulse. Awake installs the collider, the loop callback and the shake
 * wiggler, and the callback starts that wiggler every time the spin animation loops.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/FragileCrystalHeart")]
public class FragileCrystalHeart : HeartGem {
    public Wiggler ShakeWiggler;
    public FragileCrystalHeart(EntityData data, Vector2 offset) : base(data, offset) {}

    public override void Awake(Scene scene) {
        base.Awake(scene);
        // Every existing PlayerCollider is removed first, so OnPlayer is the only touch handler
        // left.
        Components.RemoveAll<PlayerCollider>();
        Add(new PlayerCollider(OnPlayer));
        sprite.OnLoop = anim => {
            if (!Visible || anim != "spin" || !autoPulse) {
                return;
            }
            Audio.Play("event:/game/general/crystalheart_pulse", Position);
            ScaleWiggler.Start();
            ShakeWiggler.Start();
            ((Level)Scene).Displacement.AddBurst(Position, 0.35f, 8f, 48f, 0.25f);
        };
        // The offset length is a random float below f * 6 pixels, in a random direction.
        Add(ShakeWiggler = Wiggler.Create(0.7f, 4f, f => {
            sprite.Position = Calc.AngleToVector(Calc.Random.NextAngle(), Calc.Random.NextFloat(f * 6f));
        }));
    }
    private void OnPlayer(Player player) {
        // Touches are ignored once the heart is collected or while the level is frozen.
        if (collected || ((Level)Scene).Frozen) {
            return;
        }
        Collect(player);
    }
}
