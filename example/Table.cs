// The host's part: the table scene as a Unity scene would hold it, built in code.
using UnityEngine;

/// <summary>
/// Builds in code the table scene a Unity scene would hold, under one inactive root: the tile
/// sprites, the pool templates, the discard pool, the network object, then MjGameControl with its
/// four seats, name tags, claim buttons, god-mode panel, labels and the emoji chat. Build returns
/// the MjGameControl, and the host reaches the root through game.transform.parent to activate it
/// once everything is wired.
/// </summary>
public static class Table {
	public static GameObject Obj(string name, Transform parent, bool active = true){
		GameObject go = new GameObject(name);
		// The active flag is set before parenting, so a child made inactive stays hidden even
		// after its parent is activated.
		go.SetActive(active);
		if(parent != null) go.transform.parent = parent;
		return go;
	}

	static T Widget<T>(string name, Transform parent, bool active = true) where T : Component, new() {
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>
	/// Buttons start hidden, and each gets one child sprite per face; Reach and Pass are built with
	/// none.
	/// </summary>
	static MeldButton Button(string name, Transform parent, int faces){
		MeldButton b = Widget<MeldButton>(name, parent, false);
		b.gameObject.AddComponent<UISprite>();
		b.gameObject.AddComponent<BoxCollider>();
		b.faces = new UI2DSprite[faces];
		for(int i = 0; i < faces; i++) b.faces[i] = Widget<UI2DSprite>("face" + i, b.transform);
		return b;
	}

	// the table with its four seats, inactive until the host activates the returned root
	public static MjGameControl Build(){
		GameObject root = Obj("Table", null, false);
		Transform t = root.transform;

		TileSprite tileSprite = Widget<TileSprite>("TileSprite", t);
		// One sprite per face index 0-41: the 34 tile faces plus the eight that Program.Name
		// prints as flowers f1-f8.
		tileSprite.sprites = new Sprite[42];
		for(int i = 0; i < 42; i++) tileSprite.sprites[i] = new Sprite("tile" + i);

		ObjectPool pool = Widget<ObjectPool>("ObjectPool", t);
		// These names are the keys ObjectPool hands out, such as "faceup" for MjDiscard; the 11
		// keys take templates 0-10 and the 5 effects take 11-15.
		string[] keys = { "stand", "standL", "standU", "standR", "faceup", "faceupL", "faceupU", "faceupR", "facedown", "facedownLR", "facedownU" };
		string[] gfx = { "kong", "pong", "chow", "reach", "SP003" };
		pool.templates = new MBehaviour[keys.Length + gfx.Length];
		for(int k = 0; k < keys.Length; k++){
			SpriteSet set = Widget<SpriteSet>(keys[k], t, false);
			set.gameObject.AddComponent<BoxCollider>();
			set.sprite = new SpriteRenderer[3];
			for(int i = 0; i < 3; i++) set.sprite[i] = Widget<SpriteRenderer>("sprite" + i, set.transform);
			pool.templates[k] = set;
		}
		for(int k = 0; k < gfx.Length; k++)
			pool.templates[keys.Length + k] = Widget<GFX>(gfx[k], t, false);

		// MjDiscard sets its static instance in Awake, and MjGameControl.PlayRound calls
		// MjDiscard.instance.Clear.
		Widget<MjDiscard>("Discard", t);
		Widget<ZalladexConnection.MultiplayerNetwork>("Network", t);

		MjGameControl game = Widget<MjGameControl>("MjGameControl", t);
		// MjGameControl already allocates four-slot players and nameTags arrays, so this loop only
		// fills them.
		for(int s = 0; s < 4; s++){
			MjHand hand = Widget<MjHand>("Seat" + s, t);
			hand.seat = s;
			hand.eastSprite = Obj("east", hand.transform, false);
			hand.chainSprite = Obj("chain", hand.transform, false);
			hand.reachSprite = Obj("reach", hand.transform, false);
			hand.winThunder = Obj("thunder", hand.transform, false);
			hand.chainLabel = Widget<UILabel>("chainLabel", hand.transform);
			game.players[s] = hand;

			MjNameTag tag = Widget<MjNameTag>("NameTag" + s, t, false);
			tag.windSprite = Widget<UISprite>("wind", tag.transform);
			tag.nameLabel = Widget<UILabel>("name", tag.transform);
			game.nameTags[s] = tag;
		}
		game.cheatButton = Obj("CheatButton", t, false);
		game.waitAction = Widget<CountDownLabel>("WaitAction", t, false);
		game.waitAction.gameObject.AddComponent<UILabel>();
		// Five meld buttons: kong, pong and three chows, each showing three tiles.
		for(int b = 0; b < 5; b++) game.meldButtons[b] = Button("Meld" + b, t, 3);
		game.winButton = Button("Win", t, 3);
		game.kongButton = Button("Kong", t, 3);
		game.reachButton = Button("Reach", t, 0);
		game.passButton = Button("Pass", t, 0);
		game.godmodePanel = Obj("Godmode", t, false);
		UIButton finish = Widget<UIButton>("Finish", game.godmodePanel.transform);
		// The click calls MjGameControl.FinishCheat by method name.
		finish.onClick.Add(new EventDelegate(game, "FinishCheat"));
		game.changeLabel = Widget<UILabel>("ChangeCount", game.godmodePanel.transform);
		game.tileLeftLabel = Widget<UILabel>("TileLeft", t);
		game.resultLabel = Widget<UILabel>("Result", t);

		EmojiControl emoji = Widget<EmojiControl>("Emoji", t);
		GameObject chatPanel = Obj("ChatPanel", t, false);
		emoji.closeButton = Widget<UISprite>("Close", chatPanel.transform).gameObject.AddComponent<ButtonSwitchPanel>();
		emoji.closeButton.targetPanel = Obj("ChatOpen", t);
		// The emoji grows to 1.2 by time 0.3, then settles back to 1.
		emoji.emoScale = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1.2f), new Keyframe(1, 1));
		for(int s = 0; s < 4; s++){
			emoji.chatText[s] = Widget<UILabel>("ChatText" + s, t, false);
			emoji.chatEmo[s] = Widget<UISprite>("ChatEmo" + s, t, false);
		}
		return game;
	}
}
