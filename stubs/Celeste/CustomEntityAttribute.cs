// Stand-in for Everest, the Celeste mod loader, not Everest: the ids Everest creates a custom entity by.
using System;

namespace Celeste.Mod.Entities;

public class CustomEntityAttribute(params string[] ids) : Attribute {
    public string[] IDs = ids;
}
