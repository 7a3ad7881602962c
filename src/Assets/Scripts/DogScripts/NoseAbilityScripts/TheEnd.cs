// The namespace that ScentManager imports.
namespace ZalraFen.GameOver.TheEnd
{
}
