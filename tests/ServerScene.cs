/*
 * Gives server-backed tests a game server on loopback, loaded from sample.json and given a fixed
 * clock, and points the client's address at its port. It also builds the loading screen, notice
 * label and confirmation window that the client code shows. Dispose stops the server before the
 * base checks for logged errors.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// A scene whose game server is the stand-in on loopback, started from its sample data.
public abstract class ServerScene : Scene {
	protected GameServerStub.Server server;
	protected UILabel notice;

	protected ServerScene(){
		server = new GameServerStub.Server(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "sample.json")));
		server.now = new System.DateTime(2026, 12, 11, 8, 0, 0);
		server.Start();
		GameServer.address = "http://127.0.0.1:" + server.port + "/";
		Wire(Obj("loading").AddComponent<Loading>());
		TextEffect effect = Obj("notice", null, false).AddComponent<TextEffect>();
		notice = effect.label = Obj("text", effect.gameObject).AddComponent<UILabel>();
		effect.gameObject.SetActive(true);
		GameObject w = Obj("confirm", null, false);
		Wire(w.AddComponent<ConfirmationWindow>());
		w.SetActive(true);
	}

	protected JsonNode Player(int id){ foreach(JsonNode p in server.data["players"].AsArray()) if((int)p["id"] == id) return p; return null; }

	protected void SignIn(string name){
		GameServer.player = name;
		GameServer.playerInfo.id = 0;
		// The callback may report null on success, so a non-null sentinel marks that it has not
		// answered yet.
		string error = "none";
		GameServer.SignIn((e, m) => error = e);
		Until(() => error != "none");
		Assert.Null(error);
	}

	public override void Dispose(){
		server.Stop();
		base.Dispose();
	}
}
