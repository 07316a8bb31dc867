// Stand-in for Unity 4's WWW and WWWForm over HttpClient. A coroutine that yields a WWW waits,
// frame by frame, until the request is done.
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value){ fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i){ AddField(fieldName, i.ToString()); }
	}

	public class WWW : IEnumerator {
		static HttpClient client = new HttpClient();
		volatile bool done;
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return done; } }

		public WWW(string url) : this(url, null) {}
		public WWW(string url, WWWForm form){
			Task.Run(async () => {
				try {
					HttpResponseMessage res = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					bytes = await res.Content.ReadAsByteArrayAsync();
					if(!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch(System.Exception ex){ error = ex.Message; }
				done = true;
			});
		}

		// a PNG's size from its header
		public Texture2D texture {
			// Unity decodes the image here. This stub only sizes a Texture2D from the big-endian
			// width and height at bytes 16 and 20 of a PNG header, and gives null under 24 bytes.
			get {
				if(bytes == null || bytes.Length < 24) return null;
				return new Texture2D(Int(bytes, 16), Int(bytes, 20));
			}
		}
		static int Int(byte[] b, int i){ return b[i] << 24 | b[i+1] << 16 | b[i+2] << 8 | b[i+3]; }

		bool IEnumerator.MoveNext(){ return !done; }
		object IEnumerator.Current { get { return null; } }
		void IEnumerator.Reset(){}
	}
}
