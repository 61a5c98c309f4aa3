/*
 * Runs a cave puzzle. A hole sprite opens only while three flags all hold: the car is in the zone,
 * the light is on, and the stone is out of the cave. SceneMessenger messages set these flags, and
 * when any one flips back the hole closes. While the hole is open, dragging it moves it inside the
 * bounds of a constraint collider and stretches four side sprites around it. The same touches
 * raycast for bats: each bat hit is marked and animated, and after the third the cover animation
 * plays, the cave collider turns on and a bat-out message is sent. Separately, a timer loop makes
 * the bats blink in turn.
 */
using UnityEngine;

public class CaveShadowController : MonoBehaviour
{
	[SerializeField]
	private string _lightOnMessage = "LightOn";
	[SerializeField]
	private string _lightOffMessage = "LightOff";
	[SerializeField]
	private string _carInZoneMessage = "InZone";
	[SerializeField]
	private string _carOutZoneMessage = "OutZone";
	[SerializeField]
	private string _stoneInCaveMessage = "StoneInCave";
	[SerializeField]
	private string _stoneOutCaveMessage = "StoneOutCave";
	[SerializeField]
	private string _batOutCaveMessage = "BatOutCave";
	[SerializeField]
	private string _disableColliderMessage = "DisableCollider";
	/// <summary>
	/// Starts true, so the hole stays plugged until a stone-out message arrives.
	/// </summary>
	private bool _stoneInCave = true;
	/// <summary>
	/// Bats still to be tapped. TouchDown disables each tapped bat's collider, so a bat counts
	/// once; at zero the cover sequence runs.
	/// </summary>
	private int _batInCave = 3;
	
	[SerializeField]
	private Collider _dino;
	[SerializeField]
	private GameObject _cover;
	[SerializeField]
	private tk2dSprite _holeSprite;
	[SerializeField]
	private GameObject _bottomLine;
	[SerializeField]
	private GameObject _rightSide;
	[SerializeField]
	private GameObject _leftSide;
	[SerializeField]
	private GameObject _topSide;
	[SerializeField]
	private GameObject _bottomSide;
	[SerializeField]
	private GameObject _hole;
	[SerializeField]
	private Collider _constraintCollider;
	[SerializeField]
	private GameObject[] _bats;
	[SerializeField]
	private tk2dSprite[] _batsEyeSprite;
	[SerializeField]
	private GameObject[] _batsAnimation;
	[SerializeField]
	private GameObject _cave;
	
	
	private Shader _cutTransparent;
	private Shader _vertexShader;
	private int _animationIndex = 0;
	/// <summary>
	/// Index of the bat whose eyes the blink loop uses next. OpenEyes wraps it after 2, so only the
	/// first three entries of _batsEyeSprite ever blink.
	/// </summary>
	private int i=0;
	private bool _carInZone = false;
	private bool _lightOn = false;
	/// <summary>
	/// Limits for the hole's centre. ShowHole fills them in, and TouchDown clamps the hole against
	/// them.
	/// </summary>
	private float _topConstraint;
	private float _rightConstraint;
	private float _leftConstraint;
	private float _bottomConstraint;
	private float _deltaX;
	private float _deltaY;
	/// <summary>
	/// Hole position before the current drag step. Both Change*SideSprite methods measure movement
	/// from it, so it must be refreshed after every step.
	/// </summary>
	private Vector3 _holePrevPosition;
	private Vector3 _holeNextPosition;
	private tk2dSprite _topSprite;
	private tk2dSprite _leftSprite;
	private tk2dSprite _rightSprite;
	private tk2dSprite _bottomSprite;
	
	private void OnEnable()
	{
		EasyTouch.On_TouchStart += TouchStart;
		EasyTouch.On_TouchDown += TouchDown;
		SceneMessenger.Instance.Subscribe(_stoneInCaveMessage, StoneInCave);
		SceneMessenger.Instance.Subscribe(_stoneOutCaveMessage, StoneOutCave);
		SceneMessenger.Instance.Subscribe(_carInZoneMessage, CarInZone);
		SceneMessenger.Instance.Subscribe(_carOutZoneMessage, CarOutZone);
		SceneMessenger.Instance.Subscribe(_lightOnMessage, LightOn);
		SceneMessenger.Instance.Subscribe(_lightOffMessage, LightOff);
		SceneMessenger.Instance.Subscribe(_lightOffMessage, LightOff);
		SceneMessenger.Instance.Subscribe (_disableColliderMessage, DisableCollider);
	}
	
	private void OnDisable()
	{
		EasyTouch.On_TouchStart -= TouchStart;
		EasyTouch.On_TouchDown -= TouchDown;
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void OnDestroy()
	{
		EasyTouch.On_TouchStart -= TouchStart;
		EasyTouch.On_TouchDown -= TouchDown;
		SceneMessenger.Instance.Unsubscribe(this);
	}
	
	private void StoneInCave(SceneMessage message)
	{
		// Stone back in: the cave collider goes off and the hole closes whatever the other flags
		// say.
		_cave.collider.enabled = false;
		_stoneInCave = true;
		PlugHole();
	}
	
	private void StoneOutCave(SceneMessage message)
	{
		_stoneInCave = false;
		// Each "on" handler rechecks all three flags, so the hole opens on whichever condition
		// arrives last.
		if(_carInZone && _lightOn)
			ShowHole();	
	}
	
	private void CarInZone(SceneMessage message)
	{
		_carInZone = true;
		if(_lightOn && !_stoneInCave)
		ShowHole();
	}
	
	private void CarOutZone(SceneMessage message)
	{
		_carInZone = false;
		PlugHole();		
	}
	
	private void DisableCollider(SceneMessage message)
	{
		// Turns off the _dino collider; nothing in this class turns it back on.
		_dino.enabled = false;
	}
	
	
	private void Start()
	{
		// The cover stays hidden until GoToTransparent shows it.
		_cover.renderer.enabled = false;	
		_cutTransparent = Shader.Find("Unlit/Transparent Cutout");
		_vertexShader = Shader.Find("Mobile/Transparent/Vertex Color");
		// Needs the shaders found just above. Start applies the cutout shader once here.
		ShaderDefault();
		_topSprite = _topSide.GetComponent<tk2dSprite>();
		_leftSprite = _leftSide.GetComponent<tk2dSprite>();
		_rightSprite = _rightSide.GetComponent<tk2dSprite>();
		_bottomSprite = _bottomSide.GetComponent<tk2dSprite>();
		// Starts an endless blink loop. AwakeWinkingBat, WinkingBat and OpenEyes schedule each
		// other by name through Invoke, so renaming any of them silently stops the loop.
		AwakeWinkingBat();
	}
	
	private void AwakeWinkingBat()
	{
		// Random pause of 0.3 to 1 second between blinks.
		float random = Random.Range(0.3f,1f);
		
		Invoke("WinkingBat", random); 
	}
	
	
	private void WinkingBat()
	{
		int spriteId = _batsEyeSprite[i].GetSpriteIdByName("CloseEyes");
		_batsEyeSprite[i].spriteId = spriteId;
		
		// OpenEyes reopens the same bat's eyes 0.1 s later, before advancing the index.
		Invoke("OpenEyes", 0.1f); 
	}
	
	private void OpenEyes()
	{
		int spriteId = _batsEyeSprite[i].GetSpriteIdByName("OpenEyes");
		_batsEyeSprite[i].spriteId = spriteId;
		// Cycles 0, 1, 2, 0, … and then schedules the next blink.
		i++;
		if(i == 3)
			i = 0;
		AwakeWinkingBat();
	}
	
	private void TouchStart(Gesture gesture)
	{
		if(gesture.pickObject == _hole)
		{
			// Gives the first TouchDown of a drag a starting point to measure side-sprite changes
			// from.
			_holePrevPosition = _hole.transform.position;
		}
	}
	
	private void LightOn(SceneMessage message)
	{
		_lightOn = true;
		if(_carInZone && !_stoneInCave)
		ShowHole();
	}
	
	
	private void LightOff(SceneMessage message)
	{
		_lightOn = false;
		PlugHole();
	}
	
	private void PlugHole()
	{
		int spriteId = _holeSprite.GetSpriteIdByName("PlugHole");
		_holeSprite.spriteId = spriteId;
		// ShowHole is the only place that turns this collider back on.
		_hole.collider.enabled = false;
	}
	
	private void ShowHole()
	{
		int spriteId = _holeSprite.GetSpriteIdByName("Hole 1");
		_holeSprite.spriteId = spriteId;
		// The collider is enabled before its bounds are read, because a disabled collider reports
		// empty bounds.
		_hole.collider.enabled = true;

		// Each limit is the constraint collider's edge moved inward by the hole's half-size, so
		// the whole hole stays inside. Example: a constraint with centre x 0 and extent 5, and a
		// hole with extent 1, give left -4 and right 4.
		_bottomConstraint = _constraintCollider.bounds.center.y - _constraintCollider.bounds.extents.y + _hole.collider.bounds.extents.y;
		_rightConstraint = _constraintCollider.bounds.center.x + _constraintCollider.bounds.extents.x - _hole.collider.bounds.extents.x;		
		_topConstraint = _constraintCollider.bounds.center.y + _constraintCollider.bounds.extents.y - _hole.collider.bounds.extents.y;
		_leftConstraint = _constraintCollider.bounds.center.x - _constraintCollider.bounds.extents.x + _hole.collider.bounds.extents.x;
	}
	
	private void StartAnimation()
	{
		// Invoke calls this by name 0.1 s after a tap. _animationIndex is read now, not at tap
		// time.
		_batsAnimation[_animationIndex].animation.Play();
	}
	
	/// <summary>
	/// Hides the sides, the hole and the bottom line, shows and plays the cover, and reapplies the
	/// cutout shader 2 s later.
	/// </summary>
	private void GoToTransparent()
	{
		_rightSide.renderer.enabled = false;
		_leftSide.renderer.enabled = false;
		_topSide.renderer.enabled = false;
		_bottomSide.renderer.enabled = false;
		_hole.renderer.enabled = false;
		_bottomLine.renderer.enabled = false;
		_cover.renderer.enabled = true;
		_cover.animation.Play();
		Invoke("ShaderDefault", 2.0f);
	}
	
	private void ShaderDefault()
	{
		// Sets sharedMaterial, so every renderer sharing these materials gets the shader as well.
		_rightSide.renderer.sharedMaterial.shader = _cutTransparent;
		_leftSide.renderer.sharedMaterial.shader = _cutTransparent;
		_topSide.renderer.sharedMaterial.shader = _cutTransparent;
		_bottomSide.renderer.sharedMaterial.shader = _cutTransparent;		
	}
	
	private void TouchDown(Gesture gesture)
	{
		if (gesture.pickObject == _hole)
		{
			Ray ray = Camera.main.ScreenPointToRay(gesture.position);
			RaycastHit hit;

			// Casts only against the Default layer and compares the first hit with each bat.
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Default")))
			{
				for(int i = 0; i < _bats.Length; i++)
				{
					if(hit.collider.gameObject == _bats[i])
					{
						_bats[i].collider.enabled = false;
						int spriteId = _batsEyeSprite[i].GetSpriteIdByName("CowboyEyes");
						_batsEyeSprite[i].spriteId = spriteId;
						_animationIndex = i;
						Invoke("StartAnimation", 0.1f);
						
						_batInCave--;
						if(_batInCave == 0)
						{
							// Reached on the third bat, because the count starts at 3.
							GoToTransparent();	
							_cave.collider.enabled = true;
							SceneMessenger.Instance.Send( _batOutCaveMessage, null );
						}
						
					}	
				}
			}
			
			// Sqrt of a square is the absolute distance from the constraint centre. If the touch
			// lies strictly inside the box shrunk by the hole's half-size on both axes, the hole
			// follows the touch and the clamping below is skipped.
			if(Mathf.Sqrt(Mathf.Pow((gesture.GetTouchToWordlPoint().x - _constraintCollider.bounds.center.x),2)) < (_constraintCollider.bounds.extents.x - _hole.collider.bounds.extents.x))
			{
				if(Mathf.Sqrt(Mathf.Pow((gesture.GetTouchToWordlPoint().y - _constraintCollider.bounds.center.y),2)) < (_constraintCollider.bounds.extents.y - _hole.collider.bounds.extents.y))
				{
					_hole.transform.position = new Vector3(gesture.GetTouchToWordlPoint().x, gesture.GetTouchToWordlPoint().y, _hole.transform.position.z);
					ChangeXSideSprite();
					ChangeYSideSprite();
					_holePrevPosition = _hole.transform.position;
					return;
				}
			}
			
			// Otherwise each edge test pins the hole to that limit, and the nested tests pin the
			// corners. With limits of ±4 on both axes, a touch at (6, 7) ends at (4, 4) and a
			// touch at (6, 0) ends at (4, 0).
			if (gesture.GetTouchToWordlPoint().x <= _leftConstraint)
			{
				_hole.transform.position = new Vector3 (_leftConstraint, gesture.GetTouchToWordlPoint().y, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().y >= _topConstraint)
					_hole.transform.position = new Vector3 (_leftConstraint, _topConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().y <= _bottomConstraint)
					_hole.transform.position = new Vector3 (_leftConstraint, _bottomConstraint, _hole.transform.position.z);
			}
			
			if (gesture.GetTouchToWordlPoint().x >= _rightConstraint)
			{	
				_hole.transform.position = new Vector3(_rightConstraint, gesture.GetTouchToWordlPoint().y, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().y >= _topConstraint)
					_hole.transform.position = new Vector3 (_rightConstraint, _topConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().y <= _bottomConstraint)
					_hole.transform.position = new Vector3 (_rightConstraint, _bottomConstraint, _hole.transform.position.z);
			}
			
			if (gesture.GetTouchToWordlPoint().y <= _bottomConstraint)
			{
				_hole.transform.position = new Vector3(gesture.GetTouchToWordlPoint().x, _bottomConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().x >= _rightConstraint)
					_hole.transform.position = new Vector3 (_rightConstraint, _bottomConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().x <= _leftConstraint)
					_hole.transform.position = new Vector3 (_leftConstraint, _bottomConstraint, _hole.transform.position.z);
			}
			
			if(gesture.GetTouchToWordlPoint().y >= _topConstraint)
			{
				_hole.transform.position = new Vector3(gesture.GetTouchToWordlPoint().x, _topConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().x >= _rightConstraint)
					_hole.transform.position = new Vector3 (_rightConstraint, _topConstraint, _hole.transform.position.z);
				
				if(gesture.GetTouchToWordlPoint().x <= _leftConstraint)
					_hole.transform.position = new Vector3 (_leftConstraint, _topConstraint, _hole.transform.position.z);
			}
			// Side sprites are resized against the previous position, and only then is the
			// baseline moved.
			ChangeYSideSprite();
			ChangeXSideSprite();
			_holePrevPosition = _hole.transform.position;
		}
	}
	
	/// <summary>
	/// Horizontal movement narrows one side sprite and widens the other by the same world distance,
	/// then slides the top and bottom pieces to the hole's x. Example: a right sprite 4 units wide
	/// with the hole moving 1 right has its x scale multiplied by 3/4.
	/// </summary>
	private void ChangeXSideSprite()
	{
		_holeNextPosition = _hole.transform.position;
		if (_holePrevPosition != _holeNextPosition)
		{
			_deltaX = _holeNextPosition.x - _holePrevPosition.x;
			if(_deltaX != 0)
			{												
				_rightSprite.scale = new Vector3(_rightSprite.scale.x * (_rightSprite.renderer.bounds.size.x - _deltaX) / _rightSprite.renderer.bounds.size.x , _rightSprite.scale.y, _rightSprite.scale.z);
				_leftSprite.scale = new Vector3(_leftSprite.scale.x * (_leftSprite.renderer.bounds.size.x + _deltaX) / _leftSprite.renderer.bounds.size.x, _leftSprite.scale.y, _leftSprite.scale.z);
				_topSide.transform.position = new Vector3(_hole.transform.position.x, _topSide.transform.position.y, _topSide.transform.position.z);
				_bottomSide.transform.position = new Vector3(_hole.transform.position.x, _bottomSide.transform.position.y, _bottomSide.transform.position.z);					
			}				
		}
	}
	
	/// <summary>
	/// Vertical counterpart: moving up by dy shrinks the top sprite's world height by dy and grows
	/// the bottom one's by dy.
	/// </summary>
	private void ChangeYSideSprite()
	{
		_holeNextPosition = _hole.transform.position;
		if (_holePrevPosition != _holeNextPosition)
		{
			_deltaY = _holeNextPosition.y - _holePrevPosition.y;
			if(_deltaY != 0)
			{
				_topSprite.scale = new Vector3(_topSprite.scale.x, _topSprite.scale.y * (_topSprite.renderer.bounds.size.y - _deltaY) / _topSprite.renderer.bounds.size.y , _topSprite.scale.z);
				_bottomSprite.scale = new Vector3(_bottomSprite.scale.x, _bottomSprite.scale.y * (_bottomSprite.renderer.bounds.size.y + _deltaY) / _bottomSprite.renderer.bounds.size.y , _bottomSprite.scale.z);
			}	
		}
	}
}
