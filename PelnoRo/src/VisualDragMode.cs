/*
 * Internal enum: Normal is zero and the default; the other two are left and right resize.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  enum VisualDragMode
  {
    Normal,
    ResizeLeft,
    ResizeRight
  }
}
