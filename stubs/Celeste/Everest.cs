// Stand-in for Everest, the Celeste mod loader, not Everest: the module base and the log levels a mod sets.
using System.Collections.Generic;

namespace Celeste.Mod;

public abstract class EverestModule {
    public abstract void Load();
    public abstract void Unload();
}

public enum LogLevel { Info }

public static class Logger {
    public static Dictionary<string, LogLevel> Levels = new();
    public static void SetLogLevel(string tag, LogLevel level) => Levels[tag] = level;
}
