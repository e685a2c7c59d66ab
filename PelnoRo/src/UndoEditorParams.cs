using System;
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    /// <summary>
    /// This class will hold all the visual and audio editor params by which a user interacted with the UI.
    /// The reason we need that is for supporting the Undo/Redo operations on them.
    /// </summary>
    class UndoEditorParams : ICloneable
    {
        public bool IsVisual;
        public double Position;
        public double SelectionStart;
        public double SelectionEnd;
        public double ScrollPosition;
        public UndoEditorOperation Operation;

        public object Clone()
        {
            // MemberwiseClone copies every field, including Operation; all other fields are value
            // types, so the copy is independent of the original as long as Operation is not
            // changed in place.
            return this.MemberwiseClone();
        }
    }
}
