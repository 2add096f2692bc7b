/*
 * Namespaces the scripts import that hold no type they use.
 */
namespace globalData
{
}

namespace StrawberryShortcake.Gemstones
{
}
