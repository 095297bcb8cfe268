/*
 * Solid tile block that stays hidden and intangible until the player comes within 16 pixels
 * horizontally of its placed X. It then shakes and sweeps from left to right across its spot over
 * one second. When the sweep ends it sets every listed flag and removes itself, and if any listed
 * flag is already set when it is added, it removes itself at once. Update applies the Shaker's
 * offset to the tile grid only, so the collision box does not shake.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System.Linq;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/MidtroCrusher")]
public class MidtroCrusher : Solid {
    public Vector2 mid;
    public TileGrid tilegrid;
    public string levelFlags;
    public Vector2 shake;
    public SoundSource shakingSfx;
    public MidtroCrusher(EntityData data, Vector2 offset) : base(data.Position + offset, data.Width, data.Height, safe: true) {
        levelFlags = data.Attr("flags", "");
        string tiletype = data.Attr("tiletype", "");
        base.SurfaceSoundIndex = SurfaceIndex.TileToIndex[tiletype[0]];
        // The box size is counted in 8-pixel tiles, so the width and height are divided by 8.
        base.Add(tilegrid = GFX.FGAutotiler.GenerateBox(tiletype[0], data.Width / 8, data.Height / 8).TileGrid);
        base.Add(new TileInterceptor(tilegrid, highPriority: false));
        base.Add(shakingSfx = new SoundSource());
        mid = data.Position + offset;
        base.Depth = -10501;
    }

    public override void Added(Scene scene) {
        Level level = (Level) scene;
        base.Added(scene);
        if (levelFlags.Split(',').Any(flag => level.Session.GetFlag(flag))) {
            RemoveSelf();
            return;
        }
        Collidable = false;
        Visible = false;
        base.Add(new Coroutine(Sequence()));
    }

    public override void Update() {
        tilegrid.Position = shake;
        base.Update();
    }

    public System.Collections.IEnumerator Sequence() {
        Player player;
        do {
            player = Scene.Tracker.GetEntity<Player>();
            yield return null;
        } while (player == null || player.X < mid.X - 16 || player.X > mid.X + 16);
        Add(new Shaker(1f, randomDirection: true, vec => shake = vec));
        Visible = true;
        Collidable = true;
        shakingSfx.Play("event:/game/00_prologue/fallblock_first_shake", null);
        float time = 0f;
        do {
            time = Calc.Approach(time, 1f, Engine.DeltaTime);
            // QuadIn makes the block speed up. For example, with Width 32 and mid.X 100, it starts
            // at X -236, is at -68 when time is 0.5, and ends at 436.
            this.MoveTo(new Vector2(MathHelper.Lerp(mid.X - 320f - base.Width / 2f, mid.X + 320f + base.Width / 2f, Ease.QuadIn(time)), mid.Y));
            if (time > 0.5f) {
                // Past the halfway point, the sound's release parameter is set again on every
                // frame.
                shakingSfx.Param("release", 1f);
            }
            yield return null;
        } while (time < 1f);
        shakingSfx.Stop();
        Level level = SceneAs<Level>();
        foreach (string flag in levelFlags.Split(',')) {
            level.Session.SetFlag(flag, val: true);
        }
        RemoveSelf();
    }
}
