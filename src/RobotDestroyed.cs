/*
 * Animates a robot wreck by pushing each part outward from the centre while spinning it. Part
 * heights follow a shared sine arc, and the whole object deletes itself after 2.5 s.
 */
using UnityEngine;

public class RobotDestroyed : MonoBehaviour
{
    public Transform[] parts;

    float yValue, f, delay = 2.5f;
    Vector3[] dir, rotAxis;
    float[] originalY;

    void Start()
    {
        dir = new Vector3[parts.Length];
        rotAxis = new Vector3[parts.Length];
        originalY = new float[parts.Length];
        Vector3 pos = transform.position;
        for(int i = 0; i < parts.Length; i++)
        {
            originalY[i] = parts[i].position.y;
            dir[i] = (parts[i].position - pos).normalized;
            // Part 17 spins about a randomly tilted axis. Every other part spins about its outward
            // direction turned 90 degrees around y, a horizontal axis across its path.
            if(i == 17)
            {
                rotAxis[i] = Quaternion.Euler(Random.Range(45, 90), Random.Range(-90, 90), Random.Range(-90, 90)) * dir[i];
            }
            else
            {
                rotAxis[i] = Quaternion.Euler(0, 90, 0) * dir[i];
            }
        }
    }

    void Update()
    {
        // f advances 2.5 radians per second and yValue = 2.5·sin f rises to 2.5, then falls. Once
        // it drops below -1.75 (f ≈ 3.92, about 1.57 s) the parts stop moving and rest until the
        // object is destroyed at 2.5 s.
        if (yValue > -1.75f)
        {
            yValue = Mathf.Sin(f += Time.deltaTime * 2.5f) * 2.5f;

            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].position += dir[i] * (Time.deltaTime * 2.5f);
                parts[i].RotateAround(parts[i].position, rotAxis[i], Time.deltaTime * 600);
                parts[i].position = new Vector3(parts[i].position.x, originalY[i] + yValue, parts[i].position.z);
            }
        }

        if ((delay -= Time.deltaTime) < 0)
        {
            Destroy(gameObject);
        }
    }
}
