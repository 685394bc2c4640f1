/*
 * Spins its object about its local y axis at 100 degrees per second.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
	void Update()
    {
        transform.rotation *= Quaternion.Euler(0, Time.deltaTime * 100, 0);
    }
}
