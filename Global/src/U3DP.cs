// Namespace of the player's own helpers. BxGenericTuner imports it; every type it uses is global, so
// the namespace is empty.
namespace U3DP
{
}
