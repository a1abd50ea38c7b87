/*
 * Animates a sprite-font number in one of two modes. Without a target, it drifts up and fades out,
 * then destroys itself. After SetUp with a bonus type, it holds still, arcs toward the matching
 * HUD element, and on arrival removes its amount from that type's static queue. If the amount was
 * queued, it shows "+amount" and switches to drift-and-fade; if not, it is destroyed. HUD
 * positions are found by object name and cached in static fields, with Vector3.zero meaning not
 * yet found.
 */
using UnityEngine;
using GameEnums;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteFont))]
public class RisingText : MonoBehaviour
{
	private Vector3 crds_delta;
    public  Color color = Color.white;

    private float alpha;
    public  SpriteFont sprFont;

	private Vector3 _bendy;
	private float timeSpentSwarming = 0;
	private float timeToSwarm = 3;
	private Vector3 _startPos;

	private Vector3 _targetPos = Vector3.zero;
	private static Vector3 _TimeTarget = Vector3.zero;
	public static Vector3 TimeTarget
	{
		get
		{
			if(_TimeTarget == Vector3.zero)
			{
				_TimeTarget = GameObject.Find("time UI").transform.position;
			}
			return _TimeTarget;
		}
	}
	private static Vector3 _MovesTarget = Vector3.zero;
	public static Vector3 MovesTarget
	{
		get
		{
			if(_MovesTarget == Vector3.zero)
			{
				_MovesTarget = GameObject.Find("moves UI").transform.position;
			}
			return _MovesTarget;
		}
	}

	private static Vector3 _CubosTarget = Vector3.zero;
    private static Transform _CuboTransform;
	public static Vector3 CubosTarget
	{
		get
		{
            if (!_CuboTransform)
            {
                _CuboTransform = GameObject.Find("cubo amount").transform;
            }

            // The cache is refreshed whenever the counter sits higher than the stored position, so
            // the target follows it upward but not downward.
            if(_CubosTarget == Vector3.zero || _CuboTransform.position.y > _CubosTarget.y)
			{
                _CubosTarget =  _CuboTransform.position;
			}
			return _CubosTarget;
		}
	}

	private BonusType bType;
	/// <summary>
	/// This stays -1 until SetUp supplies the amount.
	/// </summary>
	private int totalBonusAmount = -1;
	
	/// <summary>
	/// Each queue holds amounts waiting to be collected, and each arriving text consumes one equal
	/// entry.
	/// </summary>
	public static List<int> XPQueue = new List<int>();
	public static List<int> TimeQueue = new List<int>();
	public static List<int> MovesQueue = new List<int>();
	public static List<int> CubosQueue = new List<int>();
		
	private static Vector3 _XPTarget = Vector3.zero;
	public static Vector3 XPTarget
	{
		get
		{
			if(_XPTarget == Vector3.zero)
			{
				_XPTarget = GameObject.Find("level UI").transform.position;
			}
			return _XPTarget;
		}
	}
	
	void Start ()
	{
        color = sprFont.colorTint;
		alpha = 1.0f;
		crds_delta = new Vector3(0, 1, 0);

		life_loss = 0.5f;
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z-3.0f);
	}

	void Update ()
	{
		// A zero target means drift mode: the text rises 0.25 units per second while alpha falls
		// 0.125 per second (life_loss 0.5), so it fades over 8 s after rising 2 units.
		if(_targetPos == Vector3.zero)
		{
			transform.Translate(crds_delta*(Time.deltaTime/4), Space.World);

			alpha -= Time.deltaTime/4*life_loss;
			sprFont.SetColorTint(new Color(color.r, color.g, color.b, alpha));
			
			if( alpha <= 0)
			{
				Destroy(this.gameObject);
			}
		}
		else
		{
			// Nothing moves during the first 0.5 s, and percentComplete stays clamped at 0 until
			// 1.5 s.
			if(timeSpentSwarming > 0.5f)
			{
				// Unity's Vector3 comparison is approximate, so the tiny remainder of Sin(PI) at
				// 100% still counts as arrival.
				if(transform.position != _targetPos)
				{
					// With timeToSwarm at 3, the flight runs from t = 1.5 s to t = 4.5 s; at t = 3
					// it is halfway, where the arc offset peaks.
					float percentComplete = Mathf.Clamp01((timeSpentSwarming/timeToSwarm) - 0.5f);

					Vector3 swarmPos = Vector3.Lerp(_startPos, _targetPos, percentComplete);

					// Sine over 0 to π adds a one-unit bulge along _bendy that is zero at both
					// ends, so the path starts and ends on the straight line.
					swarmPos.x += _bendy.x*Mathf.Sin(0 + percentComplete*Mathf.PI);  
					swarmPos.y += _bendy.y*Mathf.Sin(0 + percentComplete*Mathf.PI);  

					transform.position = swarmPos;
				}
				else
				{
					bool gainSuccessful = false;
					switch(bType)
					{
					case BonusType.Time:
						// List.Remove takes out only the first matching entry, so two texts with
						// the same amount need two queued entries.
						if(TimeQueue.Remove(totalBonusAmount))
						{
							gainSuccessful = true;
						}
						break;
					case BonusType.Moves:
						if(MovesQueue.Remove(totalBonusAmount))
						{
							gainSuccessful = true;
						}
						break;
					case BonusType.Cubos:
						if(CubosQueue.Remove(totalBonusAmount))
						{
							gainSuccessful = true;
						}
						break;
					case BonusType.XP:
						if(XPQueue.Remove(totalBonusAmount))
						{
							gainSuccessful = true;
							// Only the XP case applies the gain here.
							XP.xp += totalBonusAmount;
						}
						break;
					}

					if(gainSuccessful)
					{
						sprFont.SetText("+"+totalBonusAmount);
						// Clearing the target switches this object to drift-and-fade on the next
						// frame.
						_targetPos = Vector3.zero;
						return;
					}
					else
					{
						Destroy(this.gameObject);
					}
				}
			}

			// This keeps tracking the cubo counter's height, which CubosTarget can raise while the
			// text is in flight.
			if(bType == BonusType.Cubos)
			{
				if(_targetPos.y != CubosTarget.y)
				{
					_targetPos.y = CubosTarget.y;
				}
			}

			timeSpentSwarming +=Time.deltaTime;
		}
	}

	float life_loss;
	public void SetUp(BonusType type, int amount)
	{
        _startPos = this.transform.position;
        _startPos.z -=3;

		bType = type;
        // Texts starting at y 4 or lower arc upward, and higher ones arc downward.
        _bendy = _startPos.y <= 4 ? Vector3.up : Vector3.down;

		// A type not listed here leaves the target at zero, which keeps the text in drift mode.
		switch(bType)
		{
		case BonusType.Time:
			_targetPos = TimeTarget;
			break;
		case BonusType.Moves:
			_targetPos = MovesTarget;
			break;
		case BonusType.Cubos:
			_targetPos = CubosTarget;
			break;
		case BonusType.XP:
			_targetPos = XPTarget;
			break;
		}

        // This keeps the flight in the start depth; a target that was not found stays zero, so the
        // text only drifts.
        if (_targetPos != Vector3.zero) _targetPos.z = _startPos.z;

		totalBonusAmount = amount;
    }
}
