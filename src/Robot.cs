/*
 * Animates one checkers piece as a robot through flags that Update advances: turn toward a target,
 * drive to it, then turn back to face along the z axis. Game starts actions with DoJump, DoAttack
 * or DoCrowning. A finished plain move reports game.RobotMoved, and a finished crowning reports
 * game.FinishedCrowning. An attack turns toward the jumped tile, plays the attack animation,
 * replaces the captured robot with a RobotDestroyed wreck, drives over the jumped tile and
 * continues to the landing tile. While no flag is set, a timer plays random idle animations.
 */
using UnityEngine;
using System.Collections;

public class Robot : MonoBehaviour
{
	public bool red;
	public Material blueRobotMat, blueVisorMat, selectedMat, redCrownedMat, blueCrownedMat;
	public bool selected;
	public bool isCrowned;
	public Tile currentTile;
    public ParticleSystem[] muzzleFlash;
    public ParticleSystem metalImpact;
    public GameObject destroyedPrefab;
    public ParticleSystem powerup;

    public GameObject crown;

    Animator anim;
	Game game;
	Vector3 position, attackPos;
	/// <summary>
	/// move, turn and turnBack are the Update phases. isAttack marks the capture sequence and also
	/// suppresses idle animations while it runs.
	/// </summary>
	bool move, turn, turnBack, backwards, isAttack;
    Robot attackedRobot;
    bool turnForCrown, won;

	Material trackMat;

    AudioSource motorSound, gunSound, metalSound, powerupSound;

    float idleTimer;

    SkinnedMeshRenderer meshRenderer;

    void Start()
	{
		meshRenderer = transform.Find("Robot").GetComponent<SkinnedMeshRenderer>();
        anim = GetComponent<Animator>();

        // The random first delay of up to 25 s staggers idle animations across robots.
        idleTimer = Random.Range(0f, 25f);

        if (!red)
		{
			// Blue robots get body and visor materials in slots 1 and 2 and face the other way.
			// Slot 0, the tracks, is kept, and its texture is scrolled while moving.
			meshRenderer.materials = new Material[]{meshRenderer.materials[0], blueRobotMat, blueVisorMat};
			transform.forward = -transform.forward;
		}

        trackMat = meshRenderer.materials[0];
        game = GameObject.Find("Game").GetComponent<Game>();

        AudioSource[] sounds = GetComponents<AudioSource>();
        // Requires four AudioSources on the object, in this order.
        motorSound = sounds[0];
        gunSound = sounds[1];
        metalSound = sounds[2];
        powerupSound = sounds[3];
    }

	/// <summary>
	/// Sets turnBack with backwards = red, so Update turns a red robot toward -z and a blue one
	/// toward +z. Reaching that facing completes the crowning.
	/// </summary>
	public void DoCrowning()
	{
		turnForCrown = true;
		position = transform.position + new Vector3(0, 0, red ? -5 : 5);
		backwards = red;
		turnBack = true;

        anim.CrossFade("Normal", 0.15f);
        motorSound.pitch = 0.75f;

        if (!motorSound.isPlaying)
        {
            motorSound.Play();
        }
    }

	public void DoJump(Transform pos)
	{
        attackedRobot = null;
        isAttack = false;
		// The target uses the tile's x and z but keeps the robot's height. backwards records
		// whether the target lies at lower z.
		position = new Vector3(pos.position.x, transform.position.y, pos.position.z);
		backwards = position.z < transform.position.z;
		turn = true;

        anim.CrossFade("Normal", 0.15f);
        motorSound.pitch = 0.75f;

        if (!motorSound.isPlaying)
        {
            motorSound.Play();
        }
    }

    /// <param name="pos1">Jumped position.</param>
    public void DoAttack(Transform pos1, Transform pos2)
    {
        // The captured robot is taken off the jumped tile immediately, so the tile is empty before
        // the animation ends.
        attackedRobot = pos1.GetComponent<Tile>().robot;
        pos1.GetComponent<Tile>().robot = null;

        isAttack = true;
        position = new Vector3(pos1.position.x, transform.position.y, pos1.position.z);
        attackPos = new Vector3(pos2.position.x, transform.position.y, pos2.position.z);

        backwards = position.z < transform.position.z;
        turn = true;

        anim.CrossFade("Normal", 0.15f);
        motorSound.pitch = 0.75f;

        if (!motorSound.isPlaying)
        {
            motorSound.Play();
        }
    }

    public void DoMetalImpact()
    {
        metalSound.pitch = Random.Range(1f, 1.2f);
        metalSound.Play();

        metalImpact.Play();
    }

	void Move(bool b)
	{
		move = b;

		// On arrival a plain move either ends directly or turns back. An attack arriving over the
		// jumped tile instead retargets the landing tile and keeps driving.
		if(move == false)
		{
            if (!isAttack)
            {
                // An uncrowned robot on the last row reports RobotMoved without turning back.
                if (!isCrowned && game.IsOnLastRow(this))
                {
                    game.RobotMoved();
                }
                else
                {
                    turnBack = true;

                    anim.CrossFade("Normal", 0.15f);
                    motorSound.pitch = 0.75f;

                    if (!motorSound.isPlaying)
                    {
                        motorSound.Play();
                    }
                }
            }
            else
            { 
                // isAttack is cleared first so the next arrival ends the move normally.
                isAttack = false;
                Move(true);
                position = new Vector3(attackPos.x, transform.position.y, attackPos.z);
            }
		}
		else
		{   
            anim.CrossFade("Normal", 0.15f);
            motorSound.pitch = 1f;

            if (!motorSound.isPlaying)
            {
                motorSound.Play();
            }
        }
	}

	public void DoWin(bool winningTeam)
	{
		won = true;
        anim.CrossFade(winningTeam ? "Win" : "Lose", 0.15f);
	}

	IEnumerator FinishedCrowning()
	{
		yield return new WaitForSeconds(1);
		game.FinishedCrowning();
    }

    void Shoot()
    {
        if (!attackedRobot)
        {
            return;
        }

        attackedRobot.DoMetalImpact();

        gunSound.Play();
        gunSound.pitch = Random.Range(1.2f, 1.25f);

        muzzleFlash[0].Play();
        muzzleFlash[1].Play();
    }

    IEnumerator DestroyRobot()
    {
        // The wreck spawns 0.85 s into the attack animation, at the captured robot's position and
        // rotation.
        anim.Play("Attack");

        yield return new WaitForSeconds(0.85f);

        RobotDestroyed destroyedR = Instantiate(destroyedPrefab, attackedRobot.transform.position, attackedRobot.transform.rotation).GetComponent<RobotDestroyed>();

        // For blue or crowned red victims, six wreck parts receive the matching body material: the
        // first two in slot 1 and the rest in slot 0. A crowned blue victim, for example, gets
        // blueCrownedMat.
        if (!attackedRobot.red || (attackedRobot.red && attackedRobot.isCrowned))
        {
            Material mat = attackedRobot.red ? redCrownedMat : (attackedRobot.isCrowned ? blueCrownedMat : blueRobotMat);
            int[] indexes = { 2, 3, 8, 9, 16, 17 };
            for (int i = 0; i < indexes.Length; i++)
            {
                MeshRenderer m = destroyedR.parts[indexes[i]].GetComponent<MeshRenderer>();
                Material[] mats = m.materials;
                mats[i < 2 ? 1 : 0] = mat;
                m.materials = mats;
            } 
        }

        Destroy(attackedRobot.gameObject);
        attackedRobot = null;

        // After a further 0.5 s the robot drives toward the jumped tile.
        yield return new WaitForSeconds(0.5f);
        Move(true);
    }

	void Update()
	{
        if (won)
        {
            return;
        }

        if (!(move || turn || turnBack || isAttack))
        {
            if ((idleTimer -= Time.deltaTime) < 0)
            {
                idleTimer = Random.Range(5f, 25f);
                // Random.Range with ints excludes the upper bound, so this picks "Idle1" to
                // "Idle5".
                anim.Play("Idle" + Random.Range(1, 6).ToString());
            }
        }

        if (turn)
		{
			Vector3 dir = position - transform.position;

			float a = Vector3.Angle(dir, transform.forward);

			// Within 2 degrees counts as facing the target; otherwise the robot rotates at up to
			// 3.2 radians per second.
			if(a < 2)
			{
				turn = false;
				if (isAttack)
				{
                    motorSound.Stop();
                    StartCoroutine(DestroyRobot());
				}
				else
				{
                    Move(true);
				}
			}
			else
			{
				transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, dir, Time.deltaTime * 3.2f, 0f), Vector3.up);
			}
            
            trackMat.mainTextureOffset -= new Vector2(0, Time.deltaTime * 0.15f);
        }
		if(move)
		{
			transform.position = Vector3.MoveTowards(transform.position, position, Time.deltaTime * 3f);

			// Drives at 3 units per second and counts as arrived within 0.01 units.
			if(Vector3.Distance(transform.position, position) < 0.01f)
			{
				Move(false);
			}
            
            trackMat.mainTextureOffset -= new Vector2(0, Time.deltaTime * 0.125f);
        }
		if(turnBack)
		{
			// Turning back only looks along z: toward -z when backwards is set, otherwise +z.
			Vector3 pos = transform.position + new Vector3(0, 0, backwards ? -10 : 10);
			Vector3 dir = pos - transform.position;

			float a = Vector3.Angle(dir, transform.forward);

			if(a < 2)
			{
				turnBack = false;
				motorSound.Stop();
				if(turnForCrown)
				{
					turnForCrown = false;

					powerup.Play();

                    // Only slot 1 changes to the crowned material; tracks and visor stay.
                    // FinishedCrowning reports to Game one second later.
                    meshRenderer.materials = new Material[] { meshRenderer.materials[0], red ? redCrownedMat : blueCrownedMat, meshRenderer.materials[2] };
					isCrowned = true;
                    powerupSound.Play();
                    crown.SetActive(true);
					StartCoroutine(FinishedCrowning());
				}
				else
				{
					game.RobotMoved();
				}
			}
			else
			{
				transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, dir, Time.deltaTime * 3.2f, 0f), Vector3.up);
			}
            
            trackMat.mainTextureOffset -= new Vector2(0, Time.deltaTime * 0.15f);
        }
	}
}
