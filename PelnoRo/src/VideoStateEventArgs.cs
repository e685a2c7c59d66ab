/*
 * WPF routed-event data pairing a state kind with a boolean result, both fixed at construction.
 */
using System.Windows;

namespace PelnoRo {
	public class VideoStateEventArgs : RoutedEventArgs {
		public VideoStateKind Kind { get; private set; }
		public bool Result { get; private set; }
		public VideoStateEventArgs(RoutedEvent id, VideoStateKind kind, bool result):base(id) {
			Kind = kind;
			Result = result;
		}
	}
}
