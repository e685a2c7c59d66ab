/*
 * Two action values: Clone is zero and Remove is one.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Visual
{
  public enum VOBaseControlActionKind
  {
    Clone,
    Remove
  }
}
