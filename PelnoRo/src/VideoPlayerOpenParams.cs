/*
 * Plain bundle of public fields describing a recording; nothing here validates or defaults them.
 */
using System;
using System.Collections.Generic;
using BBGamesRecorderCore;

namespace PelnoRo {
	public class VideoPlayerOpenParams {
		public string Title;
		public DateTime CreationTime;
		public List<BBRecordMarker> DefaultMarkers;
		public bool IsClip;
	}
}
