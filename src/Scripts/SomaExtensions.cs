// The namespaces of the game's extension helpers that PatrolManager, MobilitySpot and TravellerZiplineAlignment import.
namespace SomaExtensions
{
}

namespace SomaExtensions.ExtensionMethods
{
}
