/*
 * Everest module whose constructor stores itself in Instance and sets its log level to Info; Load
 * and Unload do nothing.
 */
namespace Celeste.Mod.PrologueIfItLockedTheFuckIn;

public class DrivewayModule : EverestModule {
    public static DrivewayModule Instance { get; private set; }
    public DrivewayModule() {
        Instance = this;
        Logger.SetLogLevel(nameof(DrivewayModule), LogLevel.Info);
    }
    public override void Load() {

    }
    public override void Unload() {}
    
}
