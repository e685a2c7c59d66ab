/*
 * Bare WinForms control whose background is never erased.
 */
using System.Windows.Forms;

namespace PelnoRo {
	internal class TVideoPanel : Control {
		protected override void OnPaintBackground(PaintEventArgs pevent) {
			// do nothing
		}
		public bool IsMouseOver {
			get {
				// Converts the screen cursor position to client coordinates before testing it.
				return ClientRectangle.Contains(PointToClient(Cursor.Position));
			}
		}
	}
}
