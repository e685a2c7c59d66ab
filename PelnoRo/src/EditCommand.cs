/*
 * Internal enum with one value, BulletTime, numbered zero.
 */
using BBLogLibraryCore;

namespace PelnoRo
{
  enum EditCommand
  {
    BulletTime
  }
}
