/*
 * Player control loop. It turns held horizontal input into gears and speed, climbs between floors
 * through trapdoors, and plants devices that leave suspicion tokens. It then averages the
 * watchers' surveillance and paranoia into two meters. Their levels set the camera distance and
 * the gear limit, and high levels load another scene. Update only records one-step button presses
 * for FixedUpdate, which uses them and clears them at its end. Person's FixedUpdate runs last.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : Person
{
	[SerializeField] private float m_moveSpeed = 4f;
	[SerializeField] private float m_acceleration = 2f;

	[SerializeField] private int m_maxGears = 2;
	[SerializeField] private float m_gearShiftTime = 1f;
	[SerializeField] private float m_gearDropTime = 0.3f;
	[SerializeField] private float m_superGearDropTime = 0.15f;
	[SerializeField] private float m_jumpTime = 1f;

	[SerializeField] private float m_cameraMoveSpeed = 2f;
	[SerializeField] private float m_paranoiaCameraShrink = 0.8f;
	[SerializeField] private float m_cameraBaseDistance = 10f;
	[SerializeField] private float m_cameraYBoost = 0.2f;

	[SerializeField] private List<GameObject> m_devicePrefabs;

	[SerializeField] private float m_deviceDropSuspiciousness = 10f;
	[SerializeField] private float m_highGearSuspiciousness = 5f;
	[SerializeField] private float m_deviceDropSusTime = 5f;
	private GameObject m_nextDevice;
	[SerializeField] private NOTHINGTOSEEHERE m_youAreLosing;
	[SerializeField] private UIMeter m_paranoiaUI;
	[SerializeField] private UIMeter m_surveillanceUI;
	public float m_paranoiaMeter = 0;
	public float m_surveillometer = 0;
	[SerializeField] private GameObject m_suspiciousnessPrefab;
	private SuspiciousnessToken m_highGearSuspiciousnessObject;
	private List<SuspiciousnessToken> m_suspiciousnessTokens = new List<SuspiciousnessToken>();

	private int m_hInputState;
	private int m_newHInput;
	private int m_vInputState;
	private float m_timeAtCurrentHold;
	private int m_vDir;
	private float m_actualVelocity;

	private bool m_climbing;
	[SerializeField] private int m_targetFloor;
	private bool m_canFly;

	private bool m_spyButton;

	// Use this for initialization
	void Start()
	{
		WorldData.gSingleton.m_player = this;

		GetNextSurveillanceDevice();
	}

	/// <summary>
	/// Button-down events are read only in Update, because a physics step can miss a one-frame
	/// press. The axis direction stays in m_newHInput until FixedUpdate resets it.
	/// </summary>
	private void GetInput(bool fixedUpdate)
	{
		float h = Input.GetAxis("Horizontal");
		float v = Input.GetAxis("Vertical");
		if (!fixedUpdate)
		{
			if (Input.GetButtonDown("Vertical"))
			{
				if (v > 0.00005f)
				{
					m_vInputState = 1;
				}
				else if (v < -0.00005f)
				{
					m_vInputState = -1;
				}
			}
			if (Input.GetButtonDown("SpyButton"))
			{
				m_spyButton = true;
			}
		}
		if (h > 0.05f)
		{
			m_newHInput = 1;
		}
		else if( h < -0.05f)
		{
			m_newHInput = -1;
		}
	}
	
	// Update is called once per frame
	new void Update()
	{
		GetInput(false);
		base.Update();
	}
	
	// Update is called once per physics frame
	void FixedUpdate()
	{
		GetInput(true);

		// A change of held direction restarts the hold timer, and holding the same direction adds
		// to it.
		if (m_newHInput != m_hInputState)
		{
			m_timeAtCurrentHold = 0f;
			m_hInputState = m_newHInput;
		}
		else
		{
			m_timeAtCurrentHold += Time.deltaTime;
		}

		// With no input, the next shift moves the gear one step toward 0, so releasing the input
		// slows the player down gradually.
		if (m_hInputState == 0)
		{
			if (m_currentGear > 0)
			{
				m_newHInput = -1;
			}
			else if (m_currentGear < 0)
			{
				m_newHInput = 1;
			}
		}

		int newGear = m_currentGear;
		float requiredTime;
		// On the first step of a new hold, requiredTime is -1, so one shift happens at once. After
		// that a shift waits gearShiftTime when speeding up, gearDropTime when released, and
		// superGearDropTime when pushing against the gear. Example: from gear 0, pressing right
		// gives gear 1 at once and gear 2 after one more second.
		if (m_timeAtCurrentHold < 0.0001f)
		{
			requiredTime = -1f;
		}
		else if (m_currentGear * m_hInputState > 0)
		{
			requiredTime = m_gearShiftTime;
		}
		else if (m_hInputState == 0)
		{
			requiredTime = m_gearDropTime;
		}
		else
		{
			requiredTime = m_superGearDropTime;
		}

		if(requiredTime <= m_timeAtCurrentHold) {
			m_timeAtCurrentHold = 0f;
			newGear += m_newHInput;
			if (Mathf.Abs(newGear) <= m_maxGears) 
			{
				m_currentGear = newGear;
			}
		}

		float velocity = m_currentGear * m_moveSpeed;
		m_actualVelocity = Mathf.MoveTowards(m_actualVelocity, velocity, m_acceleration * Time.deltaTime);

		Room currentR = WorldData.gSingleton.m_worldGenerator.GetRoomAt(transform.position.x, transform.position.y);

		if (m_vInputState != 0)
		{
			// Climbing starts only when the player is not already moving vertically and stands
			// less than 2 units to the right of the trapdoor's x.
			if (m_vDir == 0 && currentR != null && m_vInputState > 0 && currentR.m_roofTrapdoor != null && (currentR.m_roofTrapdoor.transform.position.x < transform.position.x) && (currentR.m_roofTrapdoor.transform.position.x + 2f > transform.position.x))
			{
				currentR.m_roofTrapdoor.Open(true);
				m_vDir = 1;
				m_targetFloor = m_currentFloor + 1;
				m_climbing = true;
			}
			else if (m_vDir == 0 && currentR != null && m_vInputState < 0 && currentR.m_floorTrapdoor != null && (currentR.m_floorTrapdoor.transform.position.x < transform.position.x) && (currentR.m_floorTrapdoor.transform.position.x + 2f > transform.position.x))
			{
				currentR.m_floorTrapdoor.Open(false);
				m_vDir = -1;
				m_targetFloor = m_currentFloor - 1;
				m_climbing = true;
			}
			else if(m_canFly)
			{
				int newTarget = m_targetFloor + m_vInputState;

				if (Mathf.Abs(newTarget - m_currentFloor) <= 1)
				{
					m_vDir = m_vInputState;
					m_targetFloor = newTarget;
				}
			}
		}
		
		// m_microFloor is the fraction of a floor climbed so far. When the total comes within one
		// step of the target floor, it snaps to that floor and the climb ends.
		float deltaMicroFloor = Time.deltaTime / m_jumpTime;
		m_microFloor += m_vDir * deltaMicroFloor;
		float floorTotal = m_currentFloor + m_microFloor;
		int floorTotalInt = Mathf.RoundToInt(floorTotal);
		if (floorTotalInt == m_targetFloor && Mathf.Abs(floorTotal - floorTotalInt) < deltaMicroFloor)
		{
			m_microFloor = 0f;
			m_currentFloor = m_targetFloor;
			m_vDir = 0;
			m_climbing = false;
		}

		// The player does not move sideways while climbing or planting, although gear and velocity
		// keep updating.
		if (!m_climbing && !m_person.IsPlaying("plant"))
		{
			transform.Translate(m_actualVelocity * Time.deltaTime, 0f, 0f);
		}

		Vector3 pos = transform.position;
		pos.y = (m_currentFloor + (m_microFloor > 0 ? Mathf.SmoothStep(0f, 1f, m_microFloor) : Mathf.SmoothStep(0f, -1f, -m_microFloor))) * WorldData.gSingleton.m_floorHeight;
		transform.position = pos;

		if (m_spyButton)
		{
			// Planting is refused while any device in the room is still arming.
			if (currentR != null && !currentR.ContainsInactiveDevice())
			{
				Vector3 targetPos = new Vector3(transform.position.x, transform.position.y, 4f);
				GameObject d = (GameObject)Instantiate(m_nextDevice, targetPos, Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up));
				Device dev = d.GetComponent<Device>();
				// The copies sit one world width to each side, matching the x wrapping in Person.
				dev.MakeFake(-WorldData.gSingleton.m_worldGenerator.m_worldWidth);
				dev.MakeFake(WorldData.gSingleton.m_worldGenerator.m_worldWidth);
				dev.m_creationTime = Time.time;
				currentR.AddDevice(dev);
				SuspiciousnessToken sus = CreateSuspiciousnessToken(targetPos + Vector3.up, m_deviceDropSuspiciousness, m_deviceDropSusTime);
				sus.m_device = dev;
				GetNextSurveillanceDevice();
				SetAnim("plant");
			}
		}

		float camZ = m_cameraBaseDistance;
		var watchers = WorldData.gSingleton.m_worldGenerator.m_watchers;

		m_surveillometer = 0;
		for (int i = 0; i < watchers.Count; ++i)
		{
			watchers[i].CheckSurveillance();
			m_surveillometer += watchers[i].m_surveillanceCoefficient;
		}
		// Average coverage as a percentage; with no watchers it stays 0, like the paranoia average below.
		if (watchers.Count > 0)
		{
			m_surveillometer *= 100f / watchers.Count;
		}
		m_surveillanceUI.SetValue(m_surveillometer);
		int surLevel = m_surveillanceUI.GetIndicatorLevel();

		// Surveillance level 6 or more loads scene 3, and paranoia level 5 or more loads scene 2
		// below.
		if (surLevel >= 6) {
			Application.LoadLevel(3);
		}

		// Check for timed-out tokens
		for (int i = 0; i < m_suspiciousnessTokens.Count; ++i)
		{
			if (m_suspiciousnessTokens[i].TimedOut())
			{
				DestroyObject(m_suspiciousnessTokens[i].gameObject);
				m_suspiciousnessTokens.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the next token from being skipped.
				--i;
			}
		}

		if (watchers.Count > 0)
		{
			m_paranoiaMeter = 0;
			for (int i = 0; i < watchers.Count; ++i)
			{
				watchers[i].CheckAllSus(m_suspiciousnessTokens);
				m_paranoiaMeter += watchers[i].m_paranoiaValue;
			}
			m_paranoiaMeter *= 100f / watchers.Count;
		}
		m_paranoiaUI.SetValue(m_paranoiaMeter);

		int paraLevel = m_paranoiaUI.GetIndicatorLevel();
		m_youAreLosing.SetParanoia(paraLevel);
		// Each paranoia level allows one more gear than the base of 2.
		m_maxGears = 2 + paraLevel;
		// Example: base 10, shrink 0.8, paranoia level 2 and surveillance level 1 give 10 × 0.64 ÷
		// 0.8 = 8.
		camZ *= Mathf.Pow(m_paranoiaCameraShrink, paraLevel);
		if(paraLevel >= 5) {
			Application.LoadLevel(2);
		}
		camZ *= Mathf.Pow(m_paranoiaCameraShrink, -surLevel);

		Camera.main.transform.localPosition = Vector3.MoveTowards(
			Camera.main.transform.localPosition,
			new Vector3(0f, m_cameraYBoost * camZ, -camZ),
			m_cameraMoveSpeed * Time.deltaTime);

		// The one-step inputs are cleared so that each press acts in only one physics step.
		m_newHInput = 0;
		m_vInputState = 0;
		m_spyButton = false;

		if(m_person != null && !m_person.IsPlaying("plant")) 
		{
			if (m_vDir != 0)
			{
				// A negative speed when descending plays the climb clip backwards.
				SetAnim("climb", m_vDir * 4f);
				m_targetRotation = 0f;
			}
			else if (m_currentGear != 0)
			{
				SetAnim("run", Mathf.Abs(m_actualVelocity) * m_runSpeed);
				m_targetRotation = Mathf.Sign(m_currentGear) * -90f;
			}
			else
			{
				SetAnim("idle");
				// don't reset rotation until we hit a wall
			}
		}

		base.FixedUpdate();
	}

	private void GetNextSurveillanceDevice()
	{
		// The integer Random.Range excludes its upper bound, so any prefab in the list can be
		// chosen. The list must not be empty.
		m_nextDevice = m_devicePrefabs[Random.Range(0, m_devicePrefabs.Count)];
	}

	private SuspiciousnessToken CreateSuspiciousnessToken(Vector3 position, float power, float time)
	{
		GameObject token = (GameObject)Instantiate(m_suspiciousnessPrefab, position, Quaternion.identity);
		var ret = token.GetComponent<SuspiciousnessToken>();
		// The token is kept in the list so that it can time out and so that CheckAllSus can see
		// it.
		ret.Init(power, time);
		m_suspiciousnessTokens.Add(ret);
		return ret;
	}
}
