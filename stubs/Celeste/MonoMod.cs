// Stand-in for MonoMod, not MonoMod: the mod only names this namespace, and a namespace needs a type to exist.
namespace MonoMod;

public static class MonoModNamespace {}
