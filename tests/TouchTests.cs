/*
 * Checks touch handling on a world camera. The constructor places a camera root at z -10, a
 * 10-unit movable area, and doors at x -1 and 1 facing outwards, then sets up the background,
 * activating it last and running one frame. Tests feed presses and drags through UICamera and run
 * frames. They then read the camera position, the messages a receiver logs, or the sorting orders
 * and clamped points of draggable pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using WaypointSystem;
using Xunit;

public class TouchTests : Scene {
	static T Add<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

	class Receiver : MonoBehaviour {
		public List<string> got = new List<string>();
		void OnPress(bool pressed){ got.Add("press " + pressed); }
		void OnDrag(Vector2 delta){ got.Add("drag"); }
		void LongPress(){ got.Add("long"); }
	}

	TouchBackground bg;
	Transform cam;

	public TouchTests(){
		GameObject root = Obj("camRoot");
		root.transform.position = new Vector3(0, 0, -10);
		cam = root.transform;
		GameObject go = Obj("bg", null, false);
		go.layer = 5;
		bg = Add<TouchBackground>(go);
		bg.worldCam = Add<Camera>(Obj("cam", root));
		BoxCollider area = Add<BoxCollider>(Obj("area"));
		area.gameObject.layer = 9;
		area.size = new Vector3(10, 10, 10);
		bg.MovableArea = new Collider[]{ area };
		bg.left = Door(-1, new Vector3(-1, 0, 0)); bg.right = Door(1, new Vector3(1, 0, 0));
		bg.top = Door(0, Vector3.zero); bg.bottom = Door(0, Vector3.zero);
		bg.draggableMinLayer = 10; bg.draggableMaxLayer = 20;
		go.SetActive(true);
		Host.Frame();
	}

	DoorStopper Door(float x, Vector3 outwards){
		DoorStopper d = Add<DoorStopper>(Obj("door"));
		d.transform.position = new Vector3(x, 0, -10);
		d.cam = cam; d.outwards = outwards;
		return d;
	}

	void Drag(float dx, int frames){
		for(int i = 0; i < frames; i++){ UICamera.Drag(null, new Vector2(dx, 0)); Host.Frame(); }
	}

	[Fact]
	public void DraggingMovesTheCameraUntilADoorStopsIt(){
		UICamera.lastTouchPosition = Vector2.zero;
		UICamera.Press(null);
		UICamera.Drag(null, new Vector2(0.1f, 0));
		Host.Frame();
		// The camera moves against the drag and only part of the way in one frame: a drag of 0.1
		// leaves x between -0.04 and -0.03, and it reaches -0.1 after 0.3 s.
		Assert.InRange(cam.position.x, -0.04f, -0.03f);
		Host.Run(0.3f);
		Assert.Equal(-0.1f, cam.position.x, 4);
		// Sixty drags of 0.03 would carry the camera past x -1, where the left door stops it.
		Drag(0.03f, 60);
		float stopped = cam.position.x;
		Assert.Equal(-1f, stopped, 2);
		Drag(0.03f, 20);
		Assert.Equal(stopped, cam.position.x);
		Drag(-0.03f, 10);
		Assert.Equal(stopped + 0.3f, cam.position.x, 3);
		UICamera.Release(null);
		Host.Run(1f);
		Assert.Equal(stopped + 0.3f, cam.position.x, 3);
		// Moving the top door to z -9.5 facing +z lets a vertical drag push the camera forward
		// only as far as that door.
		bg.top.transform.position = new Vector3(0, 0, -9.5f); bg.top.outwards = new Vector3(0, 0, 1);
		Host.Frame();
		UICamera.Press(null);
		UICamera.Drag(null, new Vector2(0, -3));
		UICamera.Release(null);
		Host.Run(3f);
		Assert.Equal(-9.5f, cam.position.z, 1);
	}

	[Fact]
	public void PressesOnWorldObjectsGoToThem(){
		Receiver r = Add<Receiver>(Obj("tile"));
		Add<BoxCollider>(r.gameObject).size = new Vector3(1, 1, 1);
		Receiver l = Add<Receiver>(Obj("building"));
		l.gameObject.layer = 8;
		l.transform.position = new Vector3(3, 0, 0);
		Add<BoxCollider>(l.gameObject);
		// A touch at the screen centre hits the tile at the origin, which gets press, drag and
		// release while the camera stays put.
		UICamera.lastTouchPosition = new Vector2(Screen.width/2, Screen.height/2);
		UICamera.Press(null);
		UICamera.Drag(null, Vector2.zero);
		UICamera.Release(null);
		Assert.Equal(new[]{ "press True", "drag", "press False" }, r.got);
		Assert.Equal(new Vector3(0, 0, -10), cam.position);

		UICamera.lastTouchPosition += new Vector2(3*Screen.height/10f, 0);
		UICamera.Press(null);
		Host.Run(0.1f);
		Assert.Empty(l.got);
		// Holding for 0.3 s in all sends LongPress where 0.1 s did not; the later short press adds
		// nothing.
		Host.Run(0.2f);
		UICamera.Release(null);
		Assert.Equal(new[]{ "long" }, l.got);
		UICamera.Press(null);
		Host.Run(0.1f);
		UICamera.Release(null);
		Host.Run(0.3f);
		Assert.Equal(new[]{ "long" }, l.got);
	}

	[Fact]
	public void SwipesCallTheGestures(){
		List<string> got = new List<string>();
		bg.GestureHorizontal = b => got.Add("h" + b);
		bg.GestureVertical = b => got.Add("v" + b);
		Host.Run(1.2f);
		UICamera.lastTouchPosition = new Vector2(600, 300);
		UICamera.Press(null);
		UICamera.Drag(null, new Vector2(200, 0));
		UICamera.Release(null);
		Host.Run(1.2f);
		UICamera.Press(null);
		UICamera.Drag(null, new Vector2(0, -100));
		UICamera.Release(null);
		// With UpIsRight set, a swipe that goes mostly upwards is reported through
		// GestureHorizontal, as false.
		bg.UpIsRight = true;
		Host.Run(1.2f);
		UICamera.Press(null);
		UICamera.Drag(null, new Vector2(-10, 300));
		UICamera.Release(null);
		Assert.Equal(new[]{ "hFalse", "vTrue", "hFalse" }, got);
	}

	Draggable Piece(float x, float y){
		Draggable d = Add<Draggable>(Obj("piece"));
		d.sprite = Add<SpriteRenderer>(d.gameObject);
		Add<BoxCollider>(d.gameObject);
		d.transform.position = new Vector3(x, y, 0);
		return d;
	}

	[Fact]
	public void NonStackablePiecesAreLayeredByHeight(){
		Draggable low = Piece(0, 0), high = Piece(0, 2);
		TouchBackground.AddNonStackable(low);
		TouchBackground.AddNonStackable(high);
		// AddNonStackable hands out sorting orders from draggableMinLayer 10 in the order pieces
		// are added. The next frame reorders them so that the lower piece, at y 0, draws above the
		// one at y 2.
		Assert.Equal((10, 11), (low.sprite.sortingOrder, high.sprite.sortingOrder));
		Host.Frame();
		Assert.Equal((11, 10), (low.sprite.sortingOrder, high.sprite.sortingOrder));
		high.isDragged = true;
		high.transform.position = new Vector3(0, -2, 0);
		Host.Frame();
		// While a piece is dragged, its order is left as it was, even after it moves below the
		// other piece.
		Assert.Equal((11, 10), (low.sprite.sortingOrder, high.sprite.sortingOrder));
	}

	[Fact]
	public void PointsAreMovedIntoTheMovableAreas(){
		Draggable a = Piece(0, 0), b = Piece(1, 0);
		int outside = 0;
		a.outOfBound = () => outside++;
		TouchBackground.AddNonStackable(a);
		TouchBackground.AddNonStackable(b);
		// A point inside the area comes back unchanged. (8,0,0) lies outside it, comes back as
		// (4,0,0) and calls outOfBound once.
		Assert.Equal(new Vector3(2, 2, 0), TouchBackground.ClosestMovableCanStack(a, new Vector3(2, 2, 0), 1));
		Assert.Equal(new Vector3(4, 0, 0), TouchBackground.ClosestMovableCanStack(a, new Vector3(8, 0, 0), 1));
		Assert.Equal(1, outside);
		Vector3 p = TouchBackground.ClosestMovableNonStack(a, new Vector3(1, 0, 0), 1);
		Assert.NotEqual(new Vector3(1, 0, 0), p);
		Walkable w = TouchBackground.CloseWalkable(a, new Vector3(-3, 3, 0), 1);
		Assert.True(w.canWalk);
		Assert.Equal(new Vector3(-3, 3, 0), w.position);
		Assert.False(TouchBackground.CloseWalkable(a, Vector3.zero, 1, 0).canWalk);
	}

	[Fact]
	public void WaypointsRegisterAndAreFoundByName(){
		// Release first, since the waypoint registry is static and other tests may have filled it.
		WaypointController.Release();
		Waypoint a = Add<Waypoint>(Obj("A")), b = Add<Waypoint>(Obj("B"));
		b.cameFrom = a;
		Assert.Same(b, WaypointController.getWaypointByName("B"));
		Assert.Null(WaypointController.getWaypointByName("C"));
		WaypointController.ResetAllNodes();
		Assert.Null(b.cameFrom);
		WaypointController.Release();
		Assert.Empty(WaypointController.Nodes);
	}
}
