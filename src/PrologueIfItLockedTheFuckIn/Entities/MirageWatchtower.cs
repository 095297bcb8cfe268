/*
 * Lookout sprite that vanishes when touched. Contact makes it intangible, plays a sound, removes
 * its talk prompt and adds its ID to the session's DoNotLoad set. Update then fades the sprite out
 * and removes the entity.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/MirageWatchtower")]
public class MirageWatchtower : Entity {
    public readonly Sprite Sprite;
    public bool Fading;
    public readonly EntityID ID;
    public float Alpha = 1f;
    public MirageWatchtower(EntityData data, Vector2 offset, EntityID id) : base(data.Position + offset) {
        ID = id;
        base.Depth = -8500;
        base.Add(Sprite = GFX.SpriteBank.Create("lookout"));
        Sprite.Stop();
        base.Collider = new Hitbox(32, 64, -16, -32);
        base.Add(new PlayerCollider(OnPlayer));
        base.Add(new TalkComponent(new Rectangle(-24, -8, 48, 8), new Vector2(-0.5f, -20f), Interact));
    }

    private void OnPlayer(Player player) {
        Collidable = false;
        Audio.Play("event:/game/general/passage_closed_behind", base.Center);
        Fading = true;
        SceneAs<Level>().Session.DoNotLoad.Add(ID);
        Components.RemoveAll<TalkComponent>();
    }

    private void Interact(Player player) {

    }

    public override void Update() {
        base.Update();
        if (Fading) {
            // Alpha falls by 2 per second, so starting from 1 it reaches 0 in half a second.
            // Approach lands exactly on 0, which the equality check below relies on.
            Alpha = Calc.Approach(Alpha, 0f, Engine.DeltaTime * 2f);
            Sprite.SetColor(Color.White * Alpha);
            if (Alpha == 0f) {
                RemoveSelf();
            }
        }
    }
}
