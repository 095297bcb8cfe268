/*
 * Solid tile block that waits at its placed position until the player's X reaches 16 pixels left
 * of the block, then moves along a cubic ease to its first node in half a second. On arrival it
 * emits dust along its bottom edge, plays an impact sound, shakes the level, rumbles, shakes its
 * own tiles and sets each listed flag. If any listed flag is already set when it is added, the
 * block is placed at the node at once and the sequence never runs.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System.Linq;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/OutroCrusher")]
public class OutroCrusher : Solid {
    public Vector2 shake;
    public Vector2 start;
    public Vector2 end;
    public TileGrid tilegrid;
    public string levelFlags;
    public OutroCrusher(EntityData data, Vector2 offset) : base(data.Position + offset, data.Width, data.Height, safe: true) {
        levelFlags = data.Attr("flags", "");
        string tiletype = data.Attr("tiletype", "");
        base.SurfaceSoundIndex = SurfaceIndex.TileToIndex[tiletype[0]];
        base.Add(tilegrid = GFX.FGAutotiler.GenerateBox(tiletype[0], data.Width / 8, data.Height / 8).TileGrid);
        base.Add(new TileInterceptor(tilegrid, highPriority: false));
        start = data.Position + offset;
        // The entity needs at least one node, and the first node is the destination.
        end = data.Nodes[0] + offset;
        base.Depth = -10501;
    }

    public override void Added(Scene scene) {
        Level level = (Level) scene;
        base.Added(scene);
        if (levelFlags.Split(',').Any(flag => level.Session.GetFlag(flag))) {
            Position = end;
            return;
        }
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
        } while (player == null || player.X < X - 16);
        float time = 0f;
        do {
            yield return null;
            // Time rises by 2 per second, so the move lasts 0.5 seconds, and CubeIn keeps it slow
            // at the start and fast at the end.
            time = Calc.Approach(time, 1f, 2f * Engine.DeltaTime);
            this.MoveTo(Vector2.Lerp(start, end, Ease.CubeIn(time)));
        } while (time < 1f);
        Level level = SceneAs<Level>();
        // Dust is emitted every 4 pixels along the bottom, including both ends, so Width 32 gives
        // nine spots from i = 0 to 32. Land dust on the left half points left (Pi), and on the
        // rest it points right (0).
        for (int i = 0; i <= base.Width; i += 4) {
            level.ParticlesFG.Emit(FallingBlock.P_FallDustA, 1, new Vector2(X + i, Bottom), Vector2.One * 4f, -MathHelper.PiOver2);
            level.ParticlesFG.Emit(FallingBlock.P_LandDust, 1, new Vector2(X + i, Bottom), Vector2.One * 4f, (i < base.Width / 2f) ? MathHelper.Pi : 0f);
        }
        Audio.Play("event:/game/00_prologue/fallblock_first_impact", Position);
        level.Shake();
        Input.Rumble(RumbleStrength.Strong, RumbleLength.Medium);
        // This shake lasts 0.25 seconds, and Update copies its offset onto the tile grid.
        base.Add(new Shaker(0.25f, randomDirection: true, vec => shake = vec));
        foreach (string flag in levelFlags.Split(',')) {
            level.Session.SetFlag(flag, val: true);
        }
    }
}
