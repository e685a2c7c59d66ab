using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// No access modifier, so it is internal to this assembly.
  /// </summary>
  enum EditCommand
  {
    BulletTime
  }
}
