/*
 * Drives one patrolling guard on a grid of floors and rooms whose x wraps around the world width.
 * FixedUpdate either chases m_focusedToken or wanders on random timers, and may climb through a
 * trapdoor it stands under or over. It then turns the held direction into stepped gears with
 * delays, moves, eases the height between floors and picks an animation. CheckAllSus sizes the
 * sight cone from paranoia and stores the first visible token, which FixedUpdate then chases.
 * CheckSurveillance raises or decays a level that slows paranoia decay, and MakeFake adds copies
 * that follow at fixed x offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class Watcher : Person
{
	[SerializeField]
	public GameObject m_radio;
	[SerializeField]
	GameObject m_watcherSightCone;
	[SerializeField]
		GameObject m_laserEyes;
	/// <summary>
	/// Set from the held input in FixedUpdate, then overwritten from the sight cone's facing in
	/// CheckAllSus; CanSee measures angles against it.
	/// </summary>
	public Vector3 m_lookDirection;
	public float m_lookConeAngleMultiplier;
	/// <summary>
	/// Kept in 0..4 by CheckAllSus; higher values widen the cone angle, lengthen the view distance
	/// and redden the cone.
	/// </summary>
	public float m_paranoiaValue;
	/// <summary>
	/// Clamped to 0..1 in CheckSurveillance; at 1 paranoia decays at only 5% of its normal rate.
	/// </summary>
	public float m_surveillanceCoefficient;
	
	/// <summary>
	/// Both recomputed on every CheckAllSus call and read by CanSee, so CanSee depends on that call
	/// having run first.
	/// </summary>
	float m_coneAngle;
	float m_maxDistance;

	/// <summary>
	/// Vertical transit direction: 1 up, -1 down, 0 on a floor; only 0 allows horizontal movement
	/// and a new trapdoor choice.
	/// </summary>
	int m_vDir;
	[SerializeField]
	int m_targetFloor;

	[SerializeField]
	private float m_moveSpeed = 4f;
	[SerializeField]
	private float m_acceleration = 2f;
	[SerializeField]
	int m_maxGears = 2;
	[SerializeField]
	private float m_gearShiftTime = 1f;
	[SerializeField]
	private float m_gearDropTime = 0.3f;
	[SerializeField]
	private float m_superGearDropTime = 0.15f;
	[SerializeField]
	private float m_jumpTime = 1f;
	/// <summary>
	/// Second cap on gear magnitude besides m_maxGears: random 1..m_maxGears while wandering,
	/// m_maxGears while chasing.
	/// </summary>
	int m_wanderGear = 1;
	[SerializeField]
	private float m_minWanderSwitch = 2f;
	[SerializeField]
	private float m_maxWanderSwitch = 2f;

	[SerializeField]
	private float m_surveillanceFalloff = 10f;
	[SerializeField]
	private float m_paranoiaFalloff = 10f;

	/// <summary>
	/// Once this many seconds pass after the last trapdoor use, the trapdoor test runs every step
	/// instead of only when the wander timer expires.
	/// </summary>
	[SerializeField]
	private float m_checkForTrapdoorTimeout = 10f;
	private float m_lastTrapdoorTime = 0f;

	public float m_maxLookDistance = 20f;

	/// <summary>
	/// The three lists are filled together by MakeFake, so index i matches across them.
	/// </summary>
	List<GameObject> mFakes = new List<GameObject>();
	List<GameObject> m_fakeCones = new List<GameObject>();
	List<float> mFakeOffsets = new List<float>();

	/// <summary>
	/// Seconds the current input has been held, or since the last gear step; reset by either.
	/// </summary>
	float m_timeAtCurrentHold = 0f;
	int m_newHInput = 0;
	int m_hInputState = 0;
	/// <summary>
	/// Countdown to the next random wander choice; 9999 parks it during a climb until arrival sets
	/// it to 0.
	/// </summary>
	float m_timeUntilRewander = 0f;

	float m_actualVelocity = 0f;

	/// <summary>
	/// Blocks another trapdoor pick until a normal wander choice clears it, so the guard does not
	/// climb straight back.
	/// </summary>
	bool m_justWentThroughTrapdoor = false;

	// suspiciousness
	SuspiciousnessToken m_focusedToken = null;

	// Use this for initialization
	void Start () {
		// Floor index from height, e.g. y 8 with floor height 4 gives floor 2.
		m_currentFloor = Mathf.FloorToInt(transform.position.y / WorldData.gSingleton.m_floorHeight);
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}

	void FixedUpdate()
	{
		// Samples one unit above the feet, so a guard standing exactly on a floor line still
		// resolves to the room on its own floor.
		Room curRoom = WorldData.gSingleton.m_worldGenerator.GetRoomAt(transform.position.x , transform.position.y + 1);

		// special behaviour if chasing something
		if(m_focusedToken != null)
		{
			m_wanderGear = m_maxGears;

			Vector3 rel = GetRelativePositionNormalised(m_focusedToken.transform.position);
			// Vector from the laser origin to the wrapped target, so the beam aims across the
			// world seam correctly.
			Vector3 localRelativeVector = rel + transform.position - m_laserEyes.transform.position;

			m_laserEyes.active = true;
			m_laserEyes.transform.GetChild(0).gameObject.active = true;

			m_laserEyes.transform.up = localRelativeVector;
			// Stretching y by the distance makes the beam reach the token.
			m_laserEyes.transform.localScale = new Vector3(1, localRelativeVector.magnitude, 1);


			// Within 3 units horizontally the guard stops, and plays plant and destroys the
			// token's device if the device exists and is inactive. Farther away it walks toward
			// the sign of the wrapped x offset.
			if(Mathf.Abs(rel.x) < 3)
			{
				if(m_focusedToken.m_device != null && !m_focusedToken.m_device.IsActive())
				{
					SetAnim("plant", 1f);
					Destroy(m_focusedToken.m_device.gameObject);
				}
				m_newHInput = 0;
			}
			else
			{
				m_newHInput = Mathf.RoundToInt(Mathf.Sign(rel.x));
			}
		}
		else
		{
			// not chasing anything? Wander

			m_laserEyes.active = false;
			m_laserEyes.transform.GetChild(0).gameObject.active = false;

			m_timeUntilRewander -= Time.deltaTime;
			if(m_timeUntilRewander <= 0)
			{
				// not focused on anything, so we'll pick a new state
				// First we'll do trapdooroo

				if(m_vDir == 0 && curRoom != null && curRoom.m_roofTrapdoor != null && curRoom.m_roofTrapdoor.transform.position.x < transform.position.x 
				   && curRoom.m_roofTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
				{
					// Reached only on a floor, within x..x+2 of the roof trapdoor and not right
					// after a trapdoor. The guard climbs unless it is also within the floor
					// trapdoor's span; in that case a coin flip decides.
					if(curRoom.m_floorTrapdoor == null || !(curRoom.m_floorTrapdoor.transform.position.x < transform.position.x 
					                                        && curRoom.m_floorTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
					   || Random.value < 0.5f)
					{
						curRoom.m_roofTrapdoor.Open(true);
						m_vDir = 1;
						m_targetFloor = m_currentFloor + 1;
						m_newHInput = 0;
						// Parks the wander timer; reaching the target floor resets it to 0.
						m_timeUntilRewander = 9999f;
						m_justWentThroughTrapdoor = true;
						m_lastTrapdoorTime = Time.time;
	
					}
					else
					{
						curRoom.m_floorTrapdoor.Open(false);
						m_vDir = -1;
						m_targetFloor = m_currentFloor - 1;
						m_newHInput = 0;
						m_timeUntilRewander = 9999f;
						m_justWentThroughTrapdoor = true;
						m_lastTrapdoorTime = Time.time;
					}
				}
				else if(m_vDir == 0 && curRoom != null && curRoom.m_floorTrapdoor != null && curRoom.m_floorTrapdoor.transform.position.x < transform.position.x 
				        && curRoom.m_floorTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
				{
					// Only the floor trapdoor covers the guard, so it goes down.
					curRoom.m_floorTrapdoor.Open(false);
					m_vDir = -1;
					m_targetFloor = m_currentFloor - 1;
					m_newHInput = 0;
					m_timeUntilRewander = 9999f;
					m_justWentThroughTrapdoor = true; 
					m_lastTrapdoorTime = Time.time;
				}

				else
				{
					// else do normal stuff
					m_justWentThroughTrapdoor = false;
					// Integer Range excludes the max: direction is -1, 0 or 1, and the gear cap is
					// 1..m_maxGears.
					m_newHInput = Random.Range(-1, 2);
					m_wanderGear = Random.Range(1, m_maxGears + 1);
					m_timeUntilRewander = Random.Range(m_minWanderSwitch, m_maxWanderSwitch);
				}
			}

		}

		// Independent of the wander timer: after the timeout, and when not chasing, the same
		// trapdoor test runs each step, still gated by m_vDir and m_justWentThroughTrapdoor.
		if( Time.time > m_lastTrapdoorTime + m_checkForTrapdoorTimeout && m_focusedToken == null)
		{
			if(m_vDir == 0 && curRoom != null && curRoom.m_roofTrapdoor != null && curRoom.m_roofTrapdoor.transform.position.x < transform.position.x 
			   && curRoom.m_roofTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
			{
				if(curRoom.m_floorTrapdoor == null || !(curRoom.m_floorTrapdoor.transform.position.x < transform.position.x 
				                                        && curRoom.m_floorTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
				   || Random.value < 0.5f)
				{
					curRoom.m_roofTrapdoor.Open(true);
					m_vDir = 1;
					m_targetFloor = m_currentFloor + 1;
					m_newHInput = 0;
					m_timeUntilRewander = 9999f;
					m_justWentThroughTrapdoor = true;
					m_lastTrapdoorTime = Time.time;
				}
				else
				{
					curRoom.m_floorTrapdoor.Open(false);
					m_vDir = -1;
					m_targetFloor = m_currentFloor - 1;
					m_newHInput = 0;
					m_timeUntilRewander = 9999f;
					m_justWentThroughTrapdoor = true;
					m_lastTrapdoorTime = Time.time;
				}
			}
			else if(m_vDir == 0 && curRoom != null && curRoom.m_floorTrapdoor != null && curRoom.m_floorTrapdoor.transform.position.x < transform.position.x 
			        && curRoom.m_floorTrapdoor.transform.position.x + 2 > transform.position.x && m_justWentThroughTrapdoor == false)
			{
				curRoom.m_floorTrapdoor.Open(false);
				m_vDir = -1;
				m_targetFloor = m_currentFloor - 1;
				m_newHInput = 0;
				m_timeUntilRewander = 9999f;
				m_justWentThroughTrapdoor = true;
				m_lastTrapdoorTime = Time.time;
			}
		}
		
	
		if(m_newHInput != m_hInputState)
		{
			m_timeAtCurrentHold = 0f;
			m_hInputState = m_newHInput;
		}
		else
		{
			m_timeAtCurrentHold += Time.deltaTime;
		}
		
		// With no input and a nonzero gear, the step input is pushed against the gear's sign so
		// the gear winds down one step at a time toward 0.
		if(m_hInputState == 0)
		{
			if(m_currentGear > 0)
			{
				m_newHInput = -1;
			}
			
			else if(m_currentGear < 0)
			{
				m_newHInput = 1;
			}
			
		}
		
		else if(m_hInputState > 0)
		{
			m_lookDirection = Vector3.right;
		}
		
		else
		{
			m_lookDirection = Vector3.left;
		}
		
	 
		int tempGear = m_currentGear;
		float requiredTime;
		
		// A fresh input change leaves the hold at 0, so -1 lets the first gear step happen in this
		// same step.
		if(m_timeAtCurrentHold < 0.0001f)
		{
			requiredTime = -1f;
			
		}
		
		else if(m_currentGear * m_hInputState > 0) // going the same way as currently
		{
			requiredTime = m_gearShiftTime;
		}
		
		else if(m_hInputState == 0)
		{
			requiredTime = m_gearDropTime;
			
		}
		
		else // super drop.
		{
			requiredTime = m_superGearDropTime;
		}
		
		if(requiredTime <= m_timeAtCurrentHold)
		{
			m_timeAtCurrentHold = 0;
	
			tempGear += m_newHInput;
			
			// A step past either cap is discarded, but the timer was still reset, so the attempt
			// repeats after another required time.
			if(Mathf.Abs(tempGear) <= m_maxGears && Mathf.Abs(tempGear) <= m_wanderGear)
			{
				m_currentGear = tempGear;
			}


		}
		// The push-back is for this step only; the held input stays, so a stopping guard stays stopped.
		m_newHInput = m_hInputState;
		
		
		if(m_vDir != 0)
		{
		
		
			// convert jump time into amount to move per second using delta time;
			float transitSpeed = Time.deltaTime/m_jumpTime;
			
			// Fraction of a floor per step, e.g. jump time 1 and delta 0.02 gives 0.02, so a climb
			// takes 50 steps.
			m_microFloor += m_vDir * transitSpeed;
			
			float currentFloor = m_currentFloor + m_microFloor;
			
			int roundedFloor = Mathf.RoundToInt(currentFloor);
			
			// Snaps once within one step's movement of the target, so float drift cannot
			// overshoot.
			if(roundedFloor == m_targetFloor && Mathf.Abs(currentFloor - roundedFloor) < transitSpeed)
			{
				m_microFloor = 0f;
				m_currentFloor = m_targetFloor;
				m_vDir = 0;
				m_timeUntilRewander = 0f;
			}
		}
	
		float velocity = m_currentGear * m_moveSpeed;
		
		// With gear 2 and speed 4, the target is 8; acceleration 2 takes 4 seconds from rest.
		m_actualVelocity = Mathf.MoveTowards(m_actualVelocity, velocity, m_acceleration * Time.deltaTime);
		
		if(m_vDir == 0)
		{
			transform.Translate(m_actualVelocity * Time.deltaTime, 0f , 0f);
		}
		
		Vector3 newPos = transform.position;
		// SmoothStep eases the fraction at both ends; the negative branch mirrors it for descents.
		newPos.y = (m_currentFloor + (m_microFloor > 0 ? Mathf.SmoothStep(0, 1, m_microFloor) : Mathf.SmoothStep(0, -1, -m_microFloor)))* WorldData.gSingleton.m_floorHeight;
		
		
		transform.position = newPos;
		
		
		
		// Copies follow the live position at their fixed offsets.
		for(int i = 0; i < mFakes.Count; i++)
		{
			mFakes[i].transform.position = newPos + Vector3.right*mFakeOffsets[i];
		}
		
		
		// Plant is not interrupted by the movement animations.
		if(m_person != null && !m_person.IsPlaying("plant"))
		{
			if(m_vDir != 0)
			{
				SetAnim("climb", m_vDir * 4f);
				m_targetRotation = 0f;
			}
			
			else if(m_currentGear != 0)
			{
				SetAnim("run", Mathf.Abs(m_actualVelocity) * m_runSpeed);
				// Faces -90 degrees when the gear is positive and +90 when it is negative.
				m_targetRotation = Mathf.Sign(m_currentGear)*-90f;
			}
			
			else
			{
				SetAnim("idle", 1);
			}
		}


		
		
		base.FixedUpdate();
	}
	
	// suspiciousness
	public void CheckSurveillance()
	{
		Room curRoom = WorldData.gSingleton.m_worldGenerator.GetRoomAt(transform.position.x , transform.position.y + 1);
		if(curRoom != null)
		{
			// Decays at 1/m_surveillanceFalloff per second, e.g. 0.1 with 10, while each active
			// device adds its rate.
			m_surveillanceCoefficient -= Time.deltaTime/m_surveillanceFalloff;
			// SURVEIL
			for(int i = 0; i < curRoom.mDevices.Count; i++)
			{
				if(curRoom.mDevices[i].IsActive())
				{
					m_surveillanceCoefficient += curRoom.mDevices[i].m_surveillanceRate * Time.deltaTime;
				}
			}
			
			m_surveillanceCoefficient = Mathf.Clamp01(m_surveillanceCoefficient);
			
			// The surveillance level drives the radio's alpha.
			m_radio.renderer.material.color = new Color(1, 1, 1, m_surveillanceCoefficient);
		}
	}
	
	public SuspiciousnessToken CheckAllSus(List<SuspiciousnessToken> allSus)
	{
		// Looks along the cone's negative right axis, flattened to the xy plane.
		m_lookDirection = -m_watcherSightCone.transform.right;
		m_lookDirection.z = 0;
		m_lookDirection.Normalize();

		// With paranoia 0..4 the angle spans 4 to 8 times the multiplier and the distance 0.6 to
		// 1.0 of m_maxLookDistance, e.g. 12..20.
		m_coneAngle = m_lookConeAngleMultiplier * (m_paranoiaValue + 4);
		m_maxDistance = m_maxLookDistance * (m_paranoiaValue + 6)/10f;

		float coneLength= Mathf.Cos(m_coneAngle * Mathf.Deg2Rad) * m_maxDistance;
		float coneRadius= Mathf.Sin(m_coneAngle * Mathf.Deg2Rad) * m_maxDistance;
		m_watcherSightCone.transform.localScale =  new Vector3(coneLength*0.5f, coneRadius, coneRadius);

		// t = p²/4 reaches 1 at paranoia 2, so the cone is fully red from there.
		m_watcherSightCone.renderer.material.color = Color.Lerp(new Color(1f, 1f, 1f, 0.1f), Color.red, m_paranoiaValue*m_paranoiaValue * 0.25f);
	
		// if not focused on something
		if(m_focusedToken == null)
		{
			// get less paranoid
			m_paranoiaValue -= (1f-m_surveillanceCoefficient*0.95f) * Time.deltaTime/m_paranoiaFalloff;

			// go through from top to bottom
			for(int i = 0; i < allSus.Count ; i++)
			{
				// If so, see it
				SuspiciousnessToken curSus = allSus[i];
				// Tokens are checked in list order; the first visible one wins.
				if(CanSee(curSus.GetCurrentPower(), curSus.transform.position))
				{
					m_focusedToken = curSus;
					// Seeing a token raises paranoia by its current power.
					m_paranoiaValue += m_focusedToken.GetCurrentPower();
					m_paranoiaValue = Mathf.Clamp(m_paranoiaValue, 0, 4f);
					return m_focusedToken;
				}
			}

			// Also bounds the decay above, which scales by 1-0.95 times surveillance, e.g. only
			// 0.05 of the rate at surveillance 1.
			m_paranoiaValue = Mathf.Clamp(m_paranoiaValue, 0, 4f);

		}
		
		// Null both when nothing was seen and while a token is already focused.
		return null;
	}
	
	bool CanSee(float suspiciousness, Vector3 position)
	{
		Vector3 positionRel = GetRelativePositionNormalised(position);
		
		// A ratio above 1 means beyond view range.
		float distance = positionRel.magnitude/m_maxDistance;
		
		// focus
		if(distance > 1f)
		{
			return false;
		}
		
		// The angle is measured from the look axis, so m_coneAngle acts as a half-width.
		if(Vector3.Angle(positionRel, m_lookDirection) < m_coneAngle)
		{
			return true;
		}
		return false;
	}
	
	Vector3 GetRelativePositionNormalised(Vector3 position)
	{
		Vector3 positionRel = position - transform.position;
		
		float worldWidth = WorldData.gSingleton.m_worldGenerator.m_worldWidth;
		
		// Wraps x to the nearest copy, e.g. width 80: self 5, target 75 gives 70, then -10.
		if(positionRel.x < worldWidth * -0.5f)
		{
			positionRel.x += worldWidth;
		}
		else if(positionRel.x > worldWidth * 0.5f)
		{
			positionRel.x -= worldWidth;
		}
		
		return positionRel;
	}
	
	public void MakeFake(float xOffset)
	{
		// Clones the whole guard at the offset and keeps the clone's cone.
		GameObject nu = (GameObject)Instantiate(this.gameObject, transform.position + Vector3.right*xOffset, Quaternion.identity);
		m_fakeCones.Add(nu.GetComponent<Watcher>().m_watcherSightCone);
		// Removing the Watcher from the clone leaves a passive copy that FixedUpdate moves.
		Destroy(nu.GetComponent<Watcher>());
		mFakes.Add(nu);
		mFakeOffsets.Add(xOffset);
	}
}
