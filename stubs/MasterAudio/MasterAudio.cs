// Stand-in for DarkTonic's MasterAudio: plays nothing, records each sound group asked for.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio {
	public class MasterAudio {
		public static List<string> played = new List<string>();
		public static void PlaySoundAndForget(string sType){ played.Add(sType); }
	}
}
