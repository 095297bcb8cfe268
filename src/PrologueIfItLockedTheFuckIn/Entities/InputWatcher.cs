/*
 * Records dash, jump and grab releases as the letters X, J and G in a sliding window of the most
 * recent inputs. When that window equals the sequence registered under the entity's input
 * attribute, confetti and a sound play at the player's position. Codes maps each name to its
 * sequence, and the constructor throws when the name is not in it.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections.Generic;

namespace Celeste.Mod.PrologueIfItLockedTheFuckIn.Entities;

[CustomEntity("PrologueIfItLockedTheFuckIn/InputWatcher")]
public class InputWatcher : Entity {

    public readonly string CodeName;
    public readonly string[] Code;

    public static readonly Dictionary<string, string[]> Codes = new Dictionary<string, string[]>() {
        {
            "wreckingball", [
                "J", "J", "J",
                "X", "X",
                "G"
            ]
        } 
    };

    private List<string> readInputs = new List<string>();

    public InputWatcher(EntityData data, Vector2 offset) {
        CodeName = data.Attr("input", "");
        if (!Codes.ContainsKey(CodeName)) {
            throw new Exception("what the hell are you doing");
        }
        Code = Codes[CodeName];
    }

    private void AddInput(string input) {
        readInputs.Add(input);
        // The list is capped at Code.Length entries, so it acts as a sliding window: with the
        // six-entry wreckingball code, a seventh input drops the oldest one.
        if (readInputs.Count > Code.Length) {
            readInputs.RemoveAt(0);
        }
        // No comparison is made until the window is full.
        if (readInputs.Count != Code.Length) {
            return;
        }
        bool match = true;
        for (int i = 0; i < Code.Length; i++) {
            if (readInputs[i] != Code[i]) {
                match = false;
                break;
            }
        }
        if (match) {
            Player player = SceneAs<Level>().Tracker.GetEntity<Player>();
            if (player is null) {
                return;
            }
            Scene.Add(new SummitCheckpoint.ConfettiRenderer(player.Position));
            Audio.Play("event:/game/07_summit/checkpoint_confetti", player.Position);
        }
    }

    public override void Update() {
        base.Update();
        // The checks run in the order dash, jump, grab, so releases in the same frame are recorded
        // in that order.
        if (Input.Dash.Released) {
            AddInput("X");
        }
        if (Input.Jump.Released) {
            AddInput("J");
        }
        if (Input.Grab.Released) {
            AddInput("G");
        }
    }

}
