/*
 * WPF routed-event data carrying one time value, fixed at construction.
 */
using System.Windows;

namespace PelnoRo {
	public class VideoTimeEventArgs: RoutedEventArgs {
		public double Time { get; private set; }
		public VideoTimeEventArgs(RoutedEvent id, double time):base(id) {
			Time = time;
		}
	}
}
