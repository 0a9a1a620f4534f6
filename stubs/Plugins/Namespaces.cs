// Stand-ins for outside namespaces the game only imports (Prime31, PathologicalGames, I2.Loc, HighlightingSystem, ObjectSpace, com.one.PluginSystem, MiniJSON); a namespace exists in another assembly only through a type in it.
namespace Prime31 { public static class Prime31Plugins { } }
namespace PathologicalGames { public static class PoolManagerPlugin { } }
namespace I2.Loc { public class Localize { } }
namespace HighlightingSystem { public static class HighlightingPlugin { } }
namespace ObjectSpace { public static class ObjectSpacePlugin { } }
namespace com.one.PluginSystem { public static class PluginSystem { } }
namespace MiniJSON { public static class MiniJSONPlugin { } }
