using UnityEngine;

//a world object the player drags around the movable areas
public class Draggable : MonoBehaviour {
	public bool isDragged;
	public SpriteRenderer sprite;
	public GenericTrigger outOfBound;
	public void InitLayer(int layer){
		sprite.sortingOrder=layer;
	}
	public void OutOfBoundTrigger(){
		if(outOfBound!=null)
			outOfBound();
	}
	void OnPress(bool pressed){
		isDragged=pressed;
	}
	void OnDrag(Vector2 delta){
		transform.position=TouchBackground.WorldPoint(transform.position.z);
	}
}

//marks an edge of the world: stops once the camera has reached it going outwards
public class DoorStopper : MonoBehaviour {
	public bool stop;
	public Transform cam;
	public Vector3 outwards;
	void Update(){
		stop=Vector3.Dot(cam.position-transform.position,outwards)>=0f;
	}
}
