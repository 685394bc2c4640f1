/*
 * Drives a menu robot in one of two modes. When moving, a delayed coroutine calls DoJump with the
 * next waypoint, and Update then runs three phases in turn: it turns toward the target, slides
 * there, and turns back to face along world z. After that it stops the motor sound and schedules
 * the next waypoint, so the loop repeats forever. While turning or moving, it scrolls the track
 * material's texture offset. When not moving, it plays a random idle animation on a random timer.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Menu robot.
/// </summary>
public class MenuRobot : MonoBehaviour
{
	public Transform[] waypoints;
	public bool moving;
	private int waypointIndex;
	private bool move;
	private bool turn;
	private bool turnBack;
	private float idleTimer;
	private Animator anim;
	private Material trackMat;
	private Vector3 position;
	private bool backwards;
	private AudioSource motorSound;

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<Animator>();
		// Random wait of 0–5 s before the first idle animation; later waits are 3.25–10 s.
		idleTimer = Random.Range (0f, 5f);
		trackMat = transform.Find ("Robot").GetComponent<SkinnedMeshRenderer> ().materials [0];
		motorSound = GetComponent<AudioSource> ();
		if (moving) {
			StartCoroutine(NextWaypoint(1f));
		}
	}

	IEnumerator NextWaypoint(float delay)
	{
		yield return new WaitForSeconds (delay);
		DoJump (waypoints [waypointIndex]);
		// Wraps the index; with 3 waypoints it visits 0, 1, 2, 0, and so on.
		if( ++waypointIndex == waypoints.Length )
		{
			waypointIndex = 0;
		}
	}

	void Move(bool b)
	{
		move = b;
		if (!move) {
			turnBack = true;
			anim.CrossFade("Normal", 0.15f);
			motorSound.pitch = 0.75f;
			if(!motorSound.isPlaying) motorSound.Play ();
		}
		else {
			anim.CrossFade("Normal", 0.15f);
			motorSound.pitch = 1f;
			if(!motorSound.isPlaying) motorSound.Play ();
		}
	}

	public void DoJump(Transform pos)
	{
		// Keeps the robot's own height, so travel stays horizontal.
		position = new Vector3 (pos.position.x, transform.position.y, pos.position.z);
		// Remembered so turnBack faces -z after a move toward lower z.
		backwards = position.z < transform.position.z;
		turn = true;
		anim.CrossFade("Normal", 0.15f);
		motorSound.pitch = 0.75f;
		if(!motorSound.isPlaying) motorSound.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		if (moving) {
			if (turn) {
				Vector3 targetDir = position - transform.position;
				float angle = Vector3.Angle (targetDir, transform.forward);
				if (angle < 2f) {
					turn = false;
					Move (true);
				} else {
					// maxRadiansDelta of deltaTime*2 turns at up to 2 radians per second.
					transform.rotation = Quaternion.LookRotation (Vector3.RotateTowards (transform.forward, targetDir, Time.deltaTime * 2f, 0.0f));
				}
				trackMat.mainTextureOffset -= new Vector2 (0, Time.deltaTime * 0.15f);
			}
			if (move) {
				transform.position = Vector3.MoveTowards (transform.position, position, Time.deltaTime * 3f);
				if (Vector3.Distance (transform.position, position) < 0.01f) {
					Move (false);
				}
				trackMat.mainTextureOffset -= new Vector2 (0, Time.deltaTime * 0.125f);
			}
			if (turnBack) {
				// The position terms cancel, so the target direction is just (0, 0, ±10).
				Vector3 targetDir = transform.position + new Vector3(0f, 0f, backwards ? -10 : 10) - transform.position;
				float angle = Vector3.Angle (targetDir, transform.forward);
				if (angle < 2f) {
					turnBack = false;
					motorSound.Stop();
					StartCoroutine(NextWaypoint(2f));
				} else {
					transform.rotation = Quaternion.LookRotation (Vector3.RotateTowards (transform.forward, targetDir, Time.deltaTime * 2f, 0.0f));
				}
				trackMat.mainTextureOffset -= new Vector2 (0, Time.deltaTime * 0.15f);
			}
		} else {
			if ((idleTimer -= Time.deltaTime) < 0f) {
				idleTimer = Random.Range(3.25f, 10f);
				// The integer Random.Range excludes its maximum, so this picks Idle1 through
				// Idle5.
				anim.Play ("Idle" + Random.Range(1, 6).ToString());
			}
		}
	}
}
