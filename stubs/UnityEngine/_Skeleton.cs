// Temporary placeholders while the stand-in is written; each line goes when its real type lands.
namespace UnityEngine {
}
