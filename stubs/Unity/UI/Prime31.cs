// Stand-in for the Prime31 plugins' namespace (the game names it in a `using` line only).
namespace Prime31 { internal static class UsedByUsingOnly { } }
