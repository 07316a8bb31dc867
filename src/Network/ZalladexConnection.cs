using System.Collections.Generic;

namespace ZalladexConnection {
	public class TcpFormPlain {
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string key, string value){
			fields[key] = value;
		}
	}

	public class MultiplayerNetwork {
		public static MultiplayerNetwork instance;
		public void Query(TcpFormPlain form){}
	}
}
