// The namespace that MasterAudioSaveable imports.
namespace Triggers
{
}
