/*
 * Intro crusher variant that deletes itself when added if any comma-separated name in levelFlags
 * is already set in the session, so it appears only until one of those flags is set.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System.Linq;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/IntroCrusher")]
public class IntroCrusher2 : IntroCrusher {
    public IntroCrusher2(EntityData data, Vector2 offset) : base(data, offset) {}

    public override void Added(Scene scene) {
        Level level = (Level) scene;
        base.Added(scene);
        if (levelFlags.Split(',').Any(flag => level.Session.GetFlag(flag))) {
            RemoveSelf();
        }
    }
}
