using UnityEngine;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZalladexConnection {
	//the fields of one message to the table server
	public class TcpFormPlain {
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string key, string value){
			fields[key] = value;
		}
		//one line of JSON
		public override string ToString(){
			StringBuilder sb = new StringBuilder("{");
			foreach(KeyValuePair<string, string> kv in fields)
				sb.Append(sb.Length > 1 ? "," : "").Append(System.Text.Json.JsonSerializer.Serialize(kv.Key)).Append(':').Append(System.Text.Json.JsonSerializer.Serialize(kv.Value));
			return sb.Append('}').ToString();
		}
	}

	//the TCP link to the table server: forms go out as lines of JSON, events come back in frames
	public class MultiplayerNetwork : MonoBehaviour {
		public static MultiplayerNetwork instance;
		public static string host = "127.0.0.1";		//the table server, a setting
		public static int port = 9000;

		public GenericCallback<SimpleJSON.JSONNode> onEvent;
		TcpClient client;
		StreamWriter writer;
		ConcurrentQueue<string> received = new ConcurrentQueue<string>();

		void Awake(){
			instance = this;
		}

		public void Connect(){
			client = new TcpClient(host, port);
			writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)){ AutoFlush = true };
			StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
			new Thread(() => {
				try {
					string line;
					while((line = reader.ReadLine()) != null)
						received.Enqueue(line);
				}
				catch(IOException){}
			}){ IsBackground = true }.Start();
		}

		public void Query(TcpFormPlain form){
			writer.WriteLine(form.ToString());
		}

		void Update(){
			string line;
			while(received.TryDequeue(out line))
				if(onEvent != null)
					onEvent(SimpleJSON.JSONNode.Parse(line));
		}
	}
}
