// Control names this namespace in a using but takes nothing from it; it is declared so that the
// using compiles.
namespace Branelor.Utility.Settings
{
}
