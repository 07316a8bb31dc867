/*
 * Handles touches that fall through the UI onto the world. Presses are raycast to world colliders,
 * which then receive press and drag messages. Otherwise drags become camera momentum, which Update
 * applies with a speed cap and bounces at DoorStopper edges. Two-finger rotation and swipe
 * gestures are also detected. One static instance, set in Awake, backs the static helpers that
 * clamp positions into MovableArea and keep non-stackable draggables apart.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TouchBackground : MonoBehaviour {
	/// <summary>
	/// The static members dereference this, so they need an instance whose Awake has run; the last
	/// Awake to run wins.
	/// </summary>
	static TouchBackground instance;
	public bool DragEnabled=true;
	void Awake(){
		instance=this;
	}
	public float CamSpeed=1f;
	public float MaxSpeed=1f;
	Vector2 momentum=Vector2.zero;
	public static bool DragEnable{set{
			instance.DragEnabled=value;
			instance.momentum=Vector2.zero;
		}}
	public bool RotateEnabled;
	public static bool RotateEnable{set{
			instance.RotateEnabled=value;
			instance.momentum=Vector2.zero;
		}}

	public float CamRotateSpeed=120f;
	public static float CamRotateRadius=15f;
	public enum DirectionEnum
	{
		AllDirection,
		Horizontal,
		Vertical,
	}

	public DirectionEnum directionEnable;
	public Camera worldCam;
	public Collider[] MovableArea=new Collider[0];
	/// <summary>
	/// MaxY, MinY and MovableBound seed their extremes from element 0, so MovableArea needs at
	/// least one collider.
	/// </summary>
	public static float MaxY{
		get{
			float max=instance.MovableArea[0].bounds.max.y;
			for(int i=1;i<instance.MovableArea.Length;i++){
				if(instance.MovableArea[i].bounds.max.y>max){
					max=instance.MovableArea[i].bounds.max.y;
				}
			}
			return max;
		}
	}
	public static float MinY{
		get{
			float min=instance.MovableArea[0].bounds.min.y;
			for(int i=1;i<instance.MovableArea.Length;i++){
				if(instance.MovableArea[i].bounds.min.y<min){
					min=instance.MovableArea[i].bounds.min.y;
				}
			}
			return min;
		}
	}
	/// <summary>
	/// Returns the union of all bounds as (max x, min x, max y, min y); for example, x ranges 0..10
	/// and 5..20 give 20 and 0.
	/// </summary>
	public static Vector4 MovableBound{
		get{
			float max=instance.MovableArea[0].bounds.max.x;
			float min=instance.MovableArea[0].bounds.min.x;
			float maxy=instance.MovableArea[0].bounds.max.y;
			float miny=instance.MovableArea[0].bounds.min.y;
			for(int i=1;i<instance.MovableArea.Length;i++){
				if(instance.MovableArea[i].bounds.max.x>max){
					max=instance.MovableArea[i].bounds.max.x;
				}
				if(instance.MovableArea[i].bounds.min.x<min){
					min=instance.MovableArea[i].bounds.min.x;
				}
				if(instance.MovableArea[i].bounds.max.y>maxy){
					maxy=instance.MovableArea[i].bounds.max.y;
				}
				if(instance.MovableArea[i].bounds.min.y<miny){
					miny=instance.MovableArea[i].bounds.min.y;
				}
			}
			return new Vector4(max,min,maxy,miny);
		}
	}
	/// <summary>
	/// delta.y maps along CamTrans's forward axis and delta.x along its right axis.
	/// </summary>
	public static Vector3 CameraDelta(Vector2 delta){
		return instance.CamTrans.forward*delta.y+instance.CamTrans.right*delta.x;
	}
	
	Transform CamTrans;
	void Start(){
		UICamera.fallThrough=this.gameObject;
		CamTrans=worldCam.transform.root;
	}
	public static void GetFallThrough(){
		UICamera.fallThrough=instance.gameObject;
	}
	public DoorStopper left,right,top,bottom;
	/// <summary>
	/// bounce and bounceY are 0 when free. ±1 means rebounding from the right/top (+) or
	/// left/bottom (-) stopper, and ±2 means that stopper has released. At ±2, drags pushing toward
	/// that edge are ignored until one moves away from it.
	/// </summary>
	int bounce;
	int bounceY;
	float dragTime;
	Collider touchedObject;
	bool touched=false;
	/// <summary>
	/// layerMask picks the colliders that get forwarded presses and drags. longPressMask is tried
	/// only when that raycast misses.
	/// </summary>
	public int layerMask=1<<0;
	public int longPressMask=1<<8;
	public List<Draggable> nonStackable=new List<Draggable>();
	public int topLayer;
	public int draggableMinLayer;
	public int draggableMaxLayer;
	int swapIdx;
	/// <summary>
	/// The layer is draggableMinLayer plus the current count, capped at draggableMaxLayer; with min
	/// 10, max 12 and 5 entries it gets 12.
	/// </summary>
	public static void AddNonStackable(Draggable d){
		d.InitLayer(Mathf.Min(instance.draggableMinLayer+instance.nonStackable.Count,instance.draggableMaxLayer));
		instance.nonStackable.Add(d);
	}
	public static void RemoveNonStackable(Draggable d){
		instance.nonStackable.Remove(d);
	}
	public static int TopLayer{get{return instance.topLayer;}}
	/// <summary>
	/// Returns obj unchanged when any area contains it. Otherwise it calls OutOfBoundTrigger unless
	/// ignoreTrigger is set. It then moves obj to the closest bounds point of the nearest area and
	/// goes inwards further. Example: x=12, nearest bound x=10 and inwards 0.5 give x=9.5.
	/// </summary>
	public static Vector3 ClosestMovableCanStack(Draggable nonStack,Vector3 obj,float inwards,bool ignoreTrigger=false){
		foreach(Collider area in instance.MovableArea){
			if(area.bounds.Contains(obj)){
				return obj;
			}
		}
		if(!ignoreTrigger)
			nonStack.OutOfBoundTrigger();
		Collider target=instance.MovableArea[0];
		Vector3 closest=target.ClosestPointOnBounds(obj);
		float dist=(closest-obj).sqrMagnitude;
		Vector3 check;
		float t=0f;
		for(int i=1;i<instance.MovableArea.Length;i++){
			check=instance.MovableArea[i].ClosestPointOnBounds(obj);
			if((t=(check-obj).sqrMagnitude)<dist){
				dist=t;
				closest=check;
				target=instance.MovableArea[i];
			}
		}
		Vector3 delta=closest-obj;
		delta=obj+delta.normalized*(delta.magnitude+inwards);
		return delta;
	}
	/// <summary>
	/// Clamps like ClosestMovableCanStack, then tests a box of this draggable's collider size at
	/// the result against each other non-stackable. On an overlap it shifts in x and y by 1.1 times
	/// the other's width in a random direction and retries. At ttl 0 it returns the position
	/// unchecked.
	/// </summary>
	public static Vector3 ClosestMovableNonStack(Draggable nonStack,Vector3 obj,float inwards,int ttl=8,bool ignoreTrigger=false){
		bool found=false;
		foreach(Collider area in instance.MovableArea){
			if(area.bounds.Contains(obj)){
				found=true;
				break;
			}
		}
		Vector3 delta=obj;
		if(!found){
			if(!ignoreTrigger)
				nonStack.OutOfBoundTrigger();
			Collider target=instance.MovableArea[0];
			Vector3 closest=target.ClosestPointOnBounds(obj);
			float dist=(closest-obj).sqrMagnitude;
			Vector3 check;
			float t=0f;
			for(int i=1;i<instance.MovableArea.Length;i++){
				check=instance.MovableArea[i].ClosestPointOnBounds(obj);
				if((t=(check-obj).sqrMagnitude)<dist){
					dist=t;
					closest=check;
					target=instance.MovableArea[i];
				}
			}
			delta=closest-obj;
			delta=obj+delta.normalized*(delta.magnitude+inwards);
		}
		if(ttl==0){
			return delta;
		}else{
			Vector3 checkPos=new Vector3(delta.x,delta.y,delta.z);
			Bounds checkBound=nonStack.collider.bounds;
			Bounds b=new Bounds(checkPos,checkBound.size);
			foreach(Draggable d in instance.nonStackable){
				if(nonStack!=d){
					if(d.collider.bounds.Intersects(b)){
						Vector2 newPos=Random.insideUnitCircle.normalized*d.collider.bounds.size.x*1.1f;
						return ClosestMovableNonStack(nonStack,new Vector3(delta.x+newPos.x,delta.y+newPos.y,delta.z),inwards,ttl-1,ignoreTrigger);
					}
				}
			}
			return delta;
		}
	}
	/// <summary>
	/// Works like ClosestMovableNonStack but never calls OutOfBoundTrigger. When ttl runs out it
	/// returns canWalk false with the last unclamped try; otherwise it returns canWalk true with a
	/// position that overlaps no other non-stackable.
	/// </summary>
	public static Walkable CloseWalkable(Draggable nonStack,Vector3 obj,float inwards,int ttl=8){
		if(ttl==0){
			return new Walkable(false,obj);
		}
		bool found=false;
		foreach(Collider area in instance.MovableArea){
			if(area.bounds.Contains(obj)){
				found=true;
				break;
			}
		}
		Vector3 delta=obj;
		if(!found){
			Collider target=instance.MovableArea[0];
			Vector3 closest=target.ClosestPointOnBounds(obj);
			float dist=(closest-obj).sqrMagnitude;
			Vector3 check;
			float t=0f;
			for(int i=1;i<instance.MovableArea.Length;i++){
				check=instance.MovableArea[i].ClosestPointOnBounds(obj);
				if((t=(check-obj).sqrMagnitude)<dist){
					dist=t;
					closest=check;
					target=instance.MovableArea[i];
				}
			}
			delta=closest-obj;
			delta=obj+delta.normalized*(delta.magnitude+inwards);
		}
		Vector3 checkPos=new Vector3(delta.x,delta.y,delta.z);
		Bounds checkBound=nonStack.collider.bounds;
		Bounds b=new Bounds(checkPos,checkBound.size);
		foreach(Draggable d in instance.nonStackable){
			if(nonStack!=d){
				if(d.collider.bounds.Intersects(b)){
					Vector2 newPos=Random.insideUnitCircle.normalized*d.collider.bounds.size.x*1.1f;
					return CloseWalkable(nonStack,new Vector3(delta.x+newPos.x,delta.y+newPos.y,delta.z),inwards,ttl-1);
				}
			}
		}
		return new Walkable(true,delta);
	}
	public static Vector3 WorldPoint(){
		return instance.worldCam.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x,UICamera.lastTouchPosition.y,0f));
	}
	public static Vector3 WorldPoint(float z){
		Vector3 ret=instance.worldCam.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x,UICamera.lastTouchPosition.y,0f));
		ret.z=z;
		return ret;
	}
	void Update(){
		// One adjacent comparison per frame: when neither object is dragged, the higher-y object
		// of the pair moves first. Over many frames the list sorts by descending y.
		if(nonStackable.Count>1){
			if(swapIdx+1>=nonStackable.Count){
				swapIdx=0;
			}
			if(!nonStackable[swapIdx].isDragged&&!nonStackable[swapIdx+1].isDragged){
				if(nonStackable[swapIdx].transform.position.y<nonStackable[swapIdx+1].transform.position.y){
					Draggable buff=nonStackable[swapIdx];
					nonStackable[swapIdx]=nonStackable[swapIdx+1];
					nonStackable[swapIdx+1]=buff;
				}
			}
			swapIdx++;
		}
		// Layers follow list order, so lower-y objects get higher layers, capped at
		// draggableMaxLayer; a dragged object keeps its layer.
		for(int i=0;i<nonStackable.Count;i++){
			if(!nonStackable[i].isDragged){
				nonStackable[i].InitLayer(Mathf.Min(draggableMaxLayer,draggableMinLayer+i));
			}
		}
		if(DragEnabled==false)return;
		// momentum works as distance still to travel. The amount applied this frame is subtracted
		// from old, and the remainder carries over; once under the cap it is used up in one frame.
		Vector2 old=momentum;
		float length=momentum.magnitude;
		// The cap is MaxSpeed*deltaTime with the direction kept; MaxSpeed 1 at 0.02 s cuts (0.06,
		// 0.08) to (0.012, 0.016).
		if(length>MaxSpeed*Time.deltaTime){
			momentum=momentum*(MaxSpeed*Time.deltaTime/length);
		}
		if(momentum.x!=0f){
			// Hitting a stopper reverses the momentum at one fifth strength, so 0.5 toward a
			// stopped right edge becomes -0.1.
			if(momentum.x>0f&&right.stop){
				if(bounce<2){
					momentum.x=-momentum.x*0.2f;
					bounce=1;
				}
			}else if(momentum.x<0f&&left.stop){
				if(bounce>-2){
					momentum.x=-momentum.x*0.2f;
					bounce=-1;
				}
			}
			// If the stopper releases during the rebound, all horizontal momentum is dropped and
			// the edge lock (±2) begins.
			if(bounce==1){
				if(!right.stop){
					momentum.x=0f;
					old.x=0f;
					bounce=2;
				}
			}
			if(bounce==-1){
				if(!left.stop){
					momentum.x=0f;
					old.x=0f;
					bounce=-2;
				}
			}
			float val=momentum.x;
			CamTrans.position+=CamTrans.right*val;
			old.x-=val;
		}
		if(momentum.y!=0f){
			if(momentum.y>0f&&top.stop){
				if(bounceY<2){
					momentum.y=-momentum.y*0.2f;
					bounceY=1;
				}
			}else if(momentum.y<0f&&bottom.stop){
				if(bounceY>-2){
					momentum.y=-momentum.y*0.2f;
					bounceY=-1;
				}
			}
			if(bounceY==1){
				if(!top.stop){
					momentum.y=0f;
					old.y=0f;
					bounceY=2;
				}
			}
			if(bounceY==-1){
				if(!bottom.stop){
					momentum.y=0f;
					old.y=0f;
					bounceY=-2;
				}
			}
			float val=momentum.y;
			CamTrans.position+=CamTrans.forward*val;
			old.y-=val;
		}
		momentum=old;
	}
	void OnPress(bool pressed){
		// A hit on layerMask becomes the touched object and skips camera dragging; otherwise a hit
		// on longPressMask starts the long-press timer.
		if(!touched&&pressed){
			Ray ray=worldCam.ScreenPointToRay(new Vector3(UICamera.lastTouchPosition.x,UICamera.lastTouchPosition.y,0f));
			RaycastHit hit;
			if(Physics.Raycast(ray,out hit,150f-18f,layerMask)){
				setTouch(hit.collider);
				// This is needed because the return skips the tapPos assignment at the end, so
				// only GestureAlwaysOn arms swipes over touched objects.
				if(GestureAlwaysOn){
					tapPos=UICamera.lastTouchPosition;
				}
				return;
			}else{
				ray=worldCam.ScreenPointToRay(new Vector3(UICamera.lastTouchPosition.x,UICamera.lastTouchPosition.y,0f));
				if(Physics.Raycast(ray,out hit,150f-18f,longPressMask)){
					StartCoroutine(LongPressMessage(hit.collider));
				}
			}
		}
		if(!pressed){
			// Releasing cancels a pending long press. Momentum survives only if the last drag was
			// within 0.1 s, so quick flicks keep gliding.
			StopAllCoroutines();
			if(Time.time-dragTime>0.1f)
				momentum=Vector2.zero;
			unsetTouch();
		}else{
			tapPos=UICamera.lastTouchPosition;
		}
	}
	/// <summary>
	/// Sends LongPress after 0.2 s unless the camera gains momentum or a second finger lands first;
	/// the check runs after each yield.
	/// </summary>
	IEnumerator LongPressMessage(Collider target){
		float timer=0f;
		while(timer<0.2f){
			timer+=Time.deltaTime;
			yield return null;
			if(momentum.x!=0||momentum.y!=0||Input.touchCount>1)
				yield break;
		}
		target.SendMessage("LongPress",SendMessageOptions.DontRequireReceiver);
	}
	void OnDrag(Vector2 delta){		
		if(touched){
			touchedObject.SendMessage("OnDrag",delta,SendMessageOptions.DontRequireReceiver);
			if(!GestureAlwaysOn)return;
		}
		// A tapPos of zero means no swipe is armed; it is cleared after each recognised swipe and
		// set again on the next press.
		if(tapPos!=Vector2.zero){
			if(RotateEnabled&&Input.touchCount>1){
			for(int i=0;i<Input.touchCount;i++){
					if(Input.GetTouch(i).phase==TouchPhase.Moved){
						delta=Input.GetTouch(i).deltaPosition;
						for(int j=0;j<Input.touchCount;j++){
							if(j!=i){
								Vector2 ojPos=Input.GetTouch(j).position;
								Vector2 dragPos=Input.GetTouch(i).position;
								// Cross product of the other-finger-to-moving-finger vector before
								// and after the move; its sign picks the turn. Other finger at
								// (0,0) and moving finger at (100,0) going up 10 gives 1000, a
								// positive turn.
								float a=(dragPos.x-ojPos.x)*(dragPos.y+delta.y-ojPos.y)-(dragPos.y-ojPos.y)*(dragPos.x+delta.x-ojPos.x);
								if(a>0){
									//rotate camera clockwise
									CamTrans.RotateAround(CamTrans.position+CamTrans.forward*CamRotateRadius,Vector3.up,CamRotateSpeed*Time.deltaTime);
								}else if(a<0){
									CamTrans.RotateAround(CamTrans.position+CamTrans.forward*CamRotateRadius,Vector3.up,-CamRotateSpeed*Time.deltaTime);
								}
								return;
							}
						}
				}
			}
		}
			Vector2 delta2=UICamera.lastTouchPosition-tapPos;
			// Mostly vertical movement. With UpIsRight it fires GestureHorizontal once the squared
			// length passes 1% of the screen area; otherwise GestureVertical past 10% of screen
			// height. Up reports false and down reports true.
			if(delta2.x*delta2.x<delta2.y*delta2.y){
				if(UpIsRight){
					if(delta2.y>0){
						// On 1080x1920 the threshold is 20736 squared pixels, so an upward move of
						// 145 px fires.
						if(delta2.sqrMagnitude>Screen.height*Screen.width*0.01f){
							if(Time.time-cooldownTimer>1f){
								cooldownTimer=Time.time;
								if(GestureHorizontal!=null){
									GestureHorizontal(false);
								}
								tapPos=Vector2.zero;
							}
						}
					}else if(delta2.y<0){
						if(delta2.sqrMagnitude>Screen.height*Screen.width*0.01f){
							if(Time.time-cooldownTimer>1f){
								cooldownTimer=Time.time;
								if(GestureHorizontal!=null){
									GestureHorizontal(true);
								}
								tapPos=Vector2.zero;
							}
						}
					}
				}else{
					if(delta2.y>0.1f*Screen.height){
						if(Time.time-cooldownTimer>1f){
							cooldownTimer=Time.time;
							if(GestureVertical!=null){
								GestureVertical(false);
							}
							tapPos=Vector2.zero;
						}
					}else if(delta2.y<-0.1f*Screen.height){
						if(Time.time-cooldownTimer>1f){
							cooldownTimer=Time.time;
							if(GestureVertical!=null){
								GestureVertical(true);
							}
							tapPos=Vector2.zero;
						}
					}
				}
			}else{
				// Mostly horizontal movement past 10% of screen width fires GestureHorizontal:
				// right reports false and left reports true.
				if(delta2.x>0.1f*Screen.width){
					if(Time.time-cooldownTimer>1f){
						cooldownTimer=Time.time;
						if(GestureHorizontal!=null){
							GestureHorizontal(false);
						}
						tapPos=Vector2.zero;
					}
				}else if(delta2.x<-0.1f*Screen.width){
					if(Time.time-cooldownTimer>1f){
						cooldownTimer=Time.time;
						if(GestureHorizontal!=null){
							GestureHorizontal(true);
						}
						tapPos=Vector2.zero;
					}
				}
			}
		}
		// A drag blocked by the edge lock returns here, before DragY as well.
		if(bounce==2){
			if(delta.x>=0)
				bounce=0;
			else
				return;
		}else if(bounce==-2){
			if(delta.x<=0)
				bounce=0;
			else
				return;
		}
		if(directionEnable==DirectionEnum.AllDirection||directionEnable==DirectionEnum.Horizontal)
			DragX(delta.x);
		if(directionEnable==DirectionEnum.AllDirection||directionEnable==DirectionEnum.Vertical)
			DragY(delta.y);
	}
	public GenericCallback<bool> GestureVertical;
	Vector2 tapPos;
	public GenericCallback<bool> GestureHorizontal;
	public bool GestureAlwaysOn=false;
	public bool UpIsRight;
	float cooldownTimer;
	void DragX(float x){
		if(bounce==2){
			if(x>=0)
				bounce=0;
			else
				return;
		}else if(bounce==-2){
			if(x<=0)
				bounce=0;
			else
				return;
		}
		// A drag that reverses the current motion replaces the momentum, and one that continues it
		// adds to it. With CamSpeed 1 and a drag of +1, momentum 2 becomes -1, while -2 becomes
		// -3.
		if(momentum.x*x>0)
			momentum.x=-x*CamSpeed;
		else
			momentum.x-=x*CamSpeed;
		dragTime=Time.time;
	}
	void DragY(float y){
		if(bounceY==2){
			if(y>=0)
				bounceY=0;
			else
				return;
		}else if(bounceY==-2){
			if(y<=0)
				bounceY=0;
			else
				return;
		}
		if(momentum.y*y>0)
			momentum.y=-y*CamSpeed;
		else
			momentum.y-=y*CamSpeed;
		dragTime=Time.time;
	}
	/// <summary>
	/// setTouch and unsetTouch send paired OnPress true and false messages to the hit object;
	/// unsetTouch does nothing when no object is touched.
	/// </summary>
	void setTouch(Collider col){
		touched=true;
		touchedObject=col;
		col.SendMessage("OnPress",true,SendMessageOptions.DontRequireReceiver);
	}
	void unsetTouch(){
		if(!touched)return;
		touchedObject.SendMessage("OnPress",false,SendMessageOptions.DontRequireReceiver);
		touched=false;
		touchedObject=null;
	}
	public void SetDraggable(bool on){
		momentum=Vector2.zero;
		DragEnabled=on;
	}
}
/// <summary>
/// Result of CloseWalkable: canWalk is false when the retries ran out while the position still
/// overlapped.
/// </summary>
public struct Walkable{
	public bool canWalk;
	public Vector3 position;
	public Walkable(bool c,Vector3 p){
		canWalk=c;
		position=p;
	}
}
